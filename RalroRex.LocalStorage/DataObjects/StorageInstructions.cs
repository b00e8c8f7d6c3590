/*
 * Maps a local SQLite row pairing a SitecoreId with a language under an auto-incremented integer
 * key.
 */
using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    public class StorageInstructions
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string SitecoreId { get; set; }
        public string Language { get; set; }
        public StorageInstructions()
        {
        }
    }
}
