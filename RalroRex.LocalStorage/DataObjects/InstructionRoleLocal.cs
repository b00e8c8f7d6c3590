/*
 * Maps a local SQLite row holding an instruction role's title and image for one language, under an
 * auto-assigned integer key.
 */
using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    public class InstructionRoleLocal
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string SitecoreId { get; set; }
        public string Language { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
