/*
 * SQLite row with an auto-incremented ID that stores a Values string under a parent id and
 * language.
 */
namespace RalroRex.LocalStorage.DataObjects
{
    public class AuthoritiesLocal
    {
        [SQLite.AutoIncrement, SQLite.PrimaryKey]
        public int ID { get; set; }
        public string ParentSitecoreId { get; set; }
        public string Language { get; set; }
        public string Values { get; set; }
    }
}
