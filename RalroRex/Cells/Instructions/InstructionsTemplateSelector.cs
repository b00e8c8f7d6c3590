/*
 * Chooses the cell view for each instruction item from its cell-kind string, reusing four
 * templates built once per selector.
 */
using RalroRex.Models.Instructions;
using Xamarin.Forms;

namespace RalroRex.Cells.Instructions {
   public class InstructionsTemplateSelector : DataTemplateSelector {
      readonly DataTemplate CheckboxDataTemplate;
      readonly DataTemplate CheckboxButtonDataTemplate;
      readonly DataTemplate InformationDataTemplate;
      readonly DataTemplate SectionSeparatorDataTemplate;

      /// <summary>
      /// Each template is built once here, so every call to OnSelectTemplate returns the same
      /// instance for a given kind.
      /// </summary>
      public InstructionsTemplateSelector () {
         this.CheckboxDataTemplate = new DataTemplate ( typeof ( CheckboxCell ) );
         this.CheckboxButtonDataTemplate = new DataTemplate ( typeof ( CheckboxCellButtons ) );
         this.InformationDataTemplate = new DataTemplate ( typeof ( InformationCell ) );
         this.SectionSeparatorDataTemplate = new DataTemplate ( typeof ( SectionSeparatorCell ) );
      }

      protected override DataTemplate OnSelectTemplate ( object item , BindableObject container ) {
         // Items that are not instruction cell models get no template.
         if ( ! ( item is InstructionCellModel cell ) ) {
            return null;
         }
         
         switch ( cell.Instruction.KindOfCell ) {
            case "CheckBox":
               if ( cell.Instruction.HasButtons ) {
                  return CheckboxButtonDataTemplate;
               }
               // A checkbox without buttons leaves the switch and falls through to the plain
               // checkbox template below.
               break;
            case "Information":
               return InformationDataTemplate;
            case "Step":
               return SectionSeparatorDataTemplate;
            // Any other kind string, including one that differs only in letter case, yields null.
            default:
               return null;
         }

         return CheckboxDataTemplate;
      }
   }
}
