/*
 * Maps one row of a local SQLite table of instruction entries, each holding text for a language
 * and linked to a parent through ParentSitecoreId.
 */
using SQLite;

namespace RalroRex.LocalStorage.DataObjects
{
    public class InstructionLocal
    {
        /// <summary>
        /// SQLite assigns ID on insert, so new objects can leave it at zero.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }
        public string ParentSitecoreId { get; set; }
        public string SitecoreId { get; set; }
        public string Language { get; set; }
        public string Text { get; set; }
        public string KindOfCell { get; set; }
        public bool HasButtons { get; set; }
        public string Buttons { get; set; }
    }
}
