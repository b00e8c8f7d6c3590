using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    /// <summary>
    /// A text kept for offline use, by key and language.
    /// </summary>
    public class OfflineText
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string Key { get; set; }
        public string Language { get; set; }
        public string Value { get; set; }
    }
}
