/*
 * Builds the ordered list of instruction cells for one role by reading the role item's children
 * from Sitecore in the given language. Each child's template decides the cell kind. Checkbox
 * children also get their call-to-action email buttons, and GetButtons reads each button with its
 * own request. Children of other templates, and those with empty or "$name" text, are dropped. Any
 * failure returns the cells gathered up to that point.
 */
using RalroRex.Services.Sitecore.Instructions.Models;
using Sitecore.MobileSDK.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Instructions
{
    public class Instructions
    {
        /// <summary>
        /// Template IDs are in upper case without braces, the form the TemplateID field is
        /// normalised to before the switch.
        /// </summary>
        private const string _CHECKBOXID = "40F40B69-0981-4242-88C6-ECD8F8BFAB63";
        private const string _INFORMATIONID = "481E2D74-E37A-4957-B216-BD851A85D65C";
        private const string _STEPID = "06D5364D-FC1C-4DA0-B30A-7A39E303AAB8";

        /// <summary>
        /// The role's steps in order; the kind of cell comes from each step's template.
        /// </summary>
        public async Task<List<InstructionModel>> GetInstructionList(string roleId, string language)
        {
            var instructionList = new List<InstructionModel>();
            try
            {
                // No field list is given for this request, while the loop below reads four fields
                // of each child.
                var readInstructionsRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(roleId)
                    .Language(language)
                    .Build();

                var instructions = await SitecoreSession.Session.ReadChildrenAsync(readInstructionsRequest);

                foreach (var item in instructions)
                {
                    var instruction = new InstructionModel
                    {
                        SitecoreId = item["ItemID"].RawValue,
                        Text = item["InstructionText"].RawValue,
                        Buttons = new List<CTAEmailModel>()
                    };

                    // The raw ID may come in braces and lower case. For example,
                    // "{06d5364d-fc1c-4da0-b30a-7a39e303aab8}" becomes
                    // "06D5364D-FC1C-4DA0-B30A-7A39E303AAB8" and matches _STEPID.
                    switch (item["TemplateID"].RawValue.ToUpper().Replace("{", "").Replace("}", ""))
                    {
                        case _CHECKBOXID:
                            instruction.KindOfCell = "CheckBox";
                            // Buttons are read before the text filter below, so a checkbox with
                            // empty text still costs one request per button id. An exception from
                            // GetButtons lands in the outer catch and ends the whole list.
                            instruction.Buttons = await GetButtons(item["CTAEmailButtons"].RawValue, language);
                            break;
                        case _INFORMATIONID:
                            instruction.KindOfCell = "Information";
                            break;
                        case _STEPID:
                            instruction.KindOfCell = "Step";
                            break;
                        default:
                            // The continue skips both HasButtons and the add, so children of
                            // unknown templates never reach the list.
                            continue;
                    }

                    // Only a checkbox cell can get buttons. The others keep the empty list from
                    // the initialiser, so their HasButtons is false.
                    instruction.HasButtons = instruction.Buttons.Count > 0;

                    if (instruction.Text != string.Empty && instruction.Text != "$name")
                        instructionList.Add(instruction);
                }
            }
            catch
            {
                //Return the instructions read so far
            }

            return instructionList;
        }

        private async Task<List<CTAEmailModel>> GetButtons(string buttonIds, string language)
        {
            var buttons = new List<CTAEmailModel>();

            // The field holds braced ids joined by '|', so "{A}|{B}" gives "A" and "B". An empty
            // field gives one empty string, which is skipped below.
            foreach (var buttonId in buttonIds.Replace("{", "").Replace("}", "").Split('|'))
            {
                if (buttonId == string.Empty)
                    continue;

                var readButtonRequest = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(buttonId)
                    .AddFieldsToRead("DefaultToEmail", "EmailTemplate")
                    .Language(language)
                    .Build();

                var button = await SitecoreSession.Session.ReadItemAsync(readButtonRequest);

                // An id that reads no item is skipped, so the list can be shorter than the ids.
                // The order of the ids is kept.
                if (button.ResultCount > 0)
                {
                    buttons.Add(new CTAEmailModel
                    {
                        DefaultToEmail = button[0]["DefaultToEmail"].RawValue,
                        EmailTemplate = button[0]["EmailTemplate"].RawValue
                    });
                }
            }

            return buttons;
        }
    }
}
