using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    /// <summary>
    /// One cached lawyer of the chosen country; IsEmegencyContact marks the emergency contact.
    /// </summary>
    public class Lawyer
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string SitecoreID { get; set; }
        public string DisplayName { get; set; }
        public string Role { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Office { get; set; }
        public string ImageUrl { get; set; }
        public bool IsEmegencyContact { get; set; }
    }
}
