/*
 * An instruction cell with its ID, text and cell kind, plus an optional list of CTAEmailModel
 * buttons flagged by HasButtons.
 */
using System.Collections.Generic;

namespace RalroRex.Services.Sitecore.Instructions.Models
{
    public class InstructionModel
    {
        public string SitecoreId { get; set; }
        public string Text { get; set; }
        public string KindOfCell { get; set; }
        public bool HasButtons { get; set; }
        public List<CTAEmailModel> Buttons { get; set; }
    }
}
