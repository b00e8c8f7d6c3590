/*
 * Maps a local SQLite row holding one accordion title and description for a language, keyed by an
 * auto-incremented integer.
 */
using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    public class MostImportantRuleLocal
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string Language { get; set; }
        public string AccordionTitle { get; set; }
        public string AccordionDescription { get; set; }
    }
}
