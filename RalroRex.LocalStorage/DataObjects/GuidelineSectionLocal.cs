/*
 * SQLite row with an auto-incremented ID, carrying title and image strings; Language and User are
 * the two columns that reads and deletes filter on.
 */
namespace RalroRex.LocalStorage.DataObjects
{
    public class GuidelineSectionLocal
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string SitecoreId { get; set; }
        public string Language { get; set; }
        public string User { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
