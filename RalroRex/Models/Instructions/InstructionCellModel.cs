using System.Collections.Generic;
using Newtonsoft.Json;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Services.Sitecore.Instructions.Models;

namespace RalroRex.Models.Instructions
{
    /// <summary>
    /// One row of a role's checklist: the step, and whether its checkbox is ticked.
    /// </summary>
    public class InstructionCellModel
    {
        public InstructionCellModel(InstructionModel instruction, bool isSelected)
        {
            Instruction = instruction;
            IsSelected = isSelected;
        }

        /// <summary>
        /// A cached step; its buttons are read back from their JSON.
        /// </summary>
        public InstructionCellModel(InstructionLocal instruction, bool isSelected)
            : this(new InstructionModel
            {
                SitecoreId = instruction.SitecoreId,
                Text = instruction.Text,
                KindOfCell = instruction.KindOfCell,
                HasButtons = instruction.HasButtons,
                Buttons = JsonConvert.DeserializeObject<List<CTAEmailModel>>(instruction.Buttons ?? "null")
            }, isSelected)
        {
        }

        public InstructionModel Instruction { get; }

        public bool IsSelected { get; set; }

        public string CheckImage
        {
            get { return IsSelected ? "fullcheck.png" : "emptycheck.png"; }
        }
    }
}
