/*
 * Shows one role's instruction steps and a progress bar for the ticked checkbox steps. LoadList
 * gets the steps from the Sitecore service when online, copying them into the local database, or
 * from that database when offline. It pairs each checkbox step with its stored ticked state, then
 * sizes the bar. Cells report ticks through the "CheckboxClick" message, which moves the bar one
 * step at a time, and a SettingsViewModel "UpdateList" message reloads the list. Both
 * subscriptions are made in the constructor and removed when the page is left by its navigation
 * bar or the back button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalroRex.Cells.Instructions;
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Models.Instructions;
using RalroRex.Services.Sitecore.Instructions;
using RalroRex.Services.Sitecore.Instructions.Models;
using RalroRex.Utils.Interfaces;
using RalroRex.ViewModels.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalroRex.Views.Tabbed;

namespace RalroRex.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionDetailView : ContentPage
    {
        /// <summary>
        /// Count of ticked checkbox steps, shared by LoadList and the step methods; AddCompleteStep
        /// and RemoveCompleteStep keep it between 0 and totalNumberOfSteps.
        /// </summary>
        private int numberOfCompleteSteps = 0;
        private int totalNumberOfSteps = 0;
        /// <summary>
        /// Bar width for one checkbox step; the bar's width is this value times
        /// numberOfCompleteSteps.
        /// </summary>
        private double unitWidth = 0;
        string RoleId;
        string RoleTitle;

        public InstructionDetailView(string roleId, string title)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Any ViewCell that sends "CheckboxClick" with a bool reaches this page for as long as
            // the subscription lasts.
            MessagingCenter.Subscribe<ViewCell, bool>(this, "CheckboxClick", Checkbox_Click);
            MessagingCenter.Subscribe<SettingsViewModel>(this, "UpdateList", (sender) =>
            {
                LoadList();
            });
            RoleId = roleId;
            RoleTitle = title;
            SubNavigationTitle.Text = title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A zero or negative unit width doubles as "not loaded yet" (or loaded before layout),
            // and it also stays zero when a role has no checkbox steps, so such a list is fetched
            // again every time the page appears.
            if (unitWidth <= 0)
            {
                LoadList();
            }
        }

        /// <summary>
        /// Each message moves the count by exactly one instead of recounting the list, so the bar
        /// stays right only if every message matches a real change in a tick.
        /// </summary>
        public void Checkbox_Click(ViewCell sender, bool arg)
        {
            if (arg == true)
            {
                AddCompleteStep();
            }
            else
            {
                RemoveCompleteStep();
            }
        }

        private async void LoadList()
        {
            // The bar collapses to zero width first, so old progress is not shown while the list
            // is fetched.
            LoadProgress.Layout(new Rectangle(0, 0, 0, 15));
            var instructionList = new List<InstructionCellModel>();
            ConnexionInspector connexionInspector = new ConnexionInspector();

            if (connexionInspector.IsConnectedToInternet())
            {
                List<InstructionModel> instructionSitecoreList = await new Services.Sitecore.Instructions.Instructions().GetInstructionList(RoleId, PersistanceManager.GetLanguageName());
                // The fetched list is written to local storage before the cells are built, so a
                // later offline load reads the same steps.
                await SitecoreInstructionToLocal(instructionSitecoreList);

                foreach(InstructionModel instruction in instructionSitecoreList)
                {
                    // Only "CheckBox" cells carry a stored ticked state; every other kind starts
                    // unselected and never counts toward completion.
                    if(instruction.KindOfCell == "CheckBox")
                    {
                        bool isSelected = await App.Database.CheckInstruction(instruction.SitecoreId, PersistanceManager.GetLanguageName());
                        instructionList.Add(new InstructionCellModel(instruction, isSelected));
                    }
                    else
                    {
                        instructionList.Add(new InstructionCellModel(instruction, false));
                    }
                }
                // The analytics event is logged only when the list is loaded online.
                IFirebaseAnalytics firebaseAnalytics = DependencyService.Get<IFirebaseAnalytics>();
                var attributes = new Dictionary<string, string>
                {
                    { "Name", RoleTitle },
                    { "SitecoreID", RoleId },
                    { "Country", PersistanceManager.GetCountryDisplayName() },
                    { "Language", PersistanceManager.GetLanguageName() }
                };
                firebaseAnalytics.LogEvent("OpenInstructions", attributes);
            }
            else
            {
                List<InstructionLocal> localInstructionList = await App.Database.GetLocalInstructionList(RoleId, PersistanceManager.GetLanguageName());
                foreach(InstructionLocal instruction in localInstructionList)
                {
                    if(instruction.KindOfCell == "CheckBox")
                    {
                        bool isSelected = await App.Database.CheckInstruction(instruction.SitecoreId, PersistanceManager.GetLanguageName());
                        instructionList.Add(new InstructionCellModel(instruction, isSelected));
                    }
                    else
                    {
                        instructionList.Add(new InstructionCellModel(instruction, false));
                    }
                } 
            }

            // Only checkbox cells can be selected, so the selected count on the next line never
            // exceeds this total.
            totalNumberOfSteps = instructionList.Where(x => x.Instruction.KindOfCell == "CheckBox").Count();

            numberOfCompleteSteps = instructionList.Where(x => x.IsSelected == true).Count();

            if (totalNumberOfSteps > 0)
            {
                // LoadBar.Width is zero or -1 until the page has been laid out, so the per-step
                // width can come out zero or negative; the check in OnAppearing then reloads on
                // the next appearance. Example: a 300-wide bar with 4 checkbox steps gives 75 per
                // step, so 3 ticked steps draw 225.
                unitWidth = LoadBar.Width / totalNumberOfSteps;
                // The width is set directly here, without the animation used by AddCompleteStep
                // and RemoveCompleteStep.
                LoadProgress.WidthRequest = (unitWidth * numberOfCompleteSteps);
            }
            else
            {
                // With no checkbox steps the total is zero, so the guard in AddCompleteStep blocks
                // every increment.
                unitWidth = 0;
            }

            InstructionsListView.ItemsSource = instructionList;
            // This turns off the list view's refresh indicator once the new items are in place.
            InstructionsListView.IsRefreshing = false;
        }

        /// <summary>
        /// Converts fetched steps into local rows. The rows are tagged with RoleId as parent and
        /// with the current language, which is how the offline branch of LoadList finds them again.
        /// Buttons is stored as a JSON string.
        /// </summary>
        private async Task SitecoreInstructionToLocal(List<InstructionModel> sitecoreInstructions)
        {
            List<InstructionLocal> localInstructions = new List<InstructionLocal>();

            foreach (InstructionModel instruction in sitecoreInstructions)
            {
                string buttons = JsonConvert.SerializeObject(instruction.Buttons);
                localInstructions.Add(new InstructionLocal()
                {
                    SitecoreId = instruction.SitecoreId,
                    ParentSitecoreId = RoleId,
                    Text = instruction.Text,
                    HasButtons = instruction.HasButtons,
                    KindOfCell = instruction.KindOfCell,
                    Buttons = buttons,
                    Language = PersistanceManager.GetLanguageName()
                });
            }

            await App.Database.UpdateLocalInstructionList(localInstructions, RoleId, PersistanceManager.GetLanguageName());
        }


        private async void AddCompleteStep()
        {
            // Example: with a total of 4, a unitWidth of 75 and 2 steps done, the count becomes 3
            // and the bar animates to a width of 225 over 400 ms.
            if(numberOfCompleteSteps < totalNumberOfSteps)
            {
                numberOfCompleteSteps += 1;
                var rect = new Rectangle(0, 0, numberOfCompleteSteps * unitWidth, 15);
                await LoadProgress.LayoutTo(rect, 400, Easing.Linear);
            }
        }


        private async void RemoveCompleteStep()
        {
            // The count stops at zero, so a stray untick message cannot give the bar a negative
            // width.
            if ( numberOfCompleteSteps > 0 )
            {
                numberOfCompleteSteps -= 1;
                var rect = new Rectangle(0, 0, numberOfCompleteSteps * unitWidth, 15);
                await LoadProgress.LayoutTo(rect, 400, Easing.Linear);
            }
        }

        void NavigationBar_Click(object sender, EventArgs e)
        {
            // Both messages are unsubscribed before the pop, so the page stops reacting to ticks
            // and reloads once it is off the stack.
            MessagingCenter.Unsubscribe<ViewCell, bool>(this, "CheckboxClick");
            MessagingCenter.Unsubscribe<SettingsViewModel>(this, "UpdateList");
            Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // The same unsubscribing as NavigationBar_Click, for the hardware back button; the
            // base result decides whether the press is handled.
            MessagingCenter.Unsubscribe<ViewCell, bool>(this, "CheckboxClick");
            MessagingCenter.Unsubscribe<SettingsViewModel>(this, "UpdateList");
            return base.OnBackButtonPressed();
        }

        async void GotoMostImportantRules_Click(Object sender, EventArgs args)
        {
            var connexionInspector = new ConnexionInspector();

            bool IsSuccess = connexionInspector.IsConnectedToInternet();

            if (!IsSuccess)
            {
                // Offline, the rules page can open only if its content was cached before, in the
                // current language.
                IsSuccess = await App.Database.HasMostImportantRuleContent(PersistanceManager.GetLanguageName());
            }


            if (IsSuccess)
            {
                // The rules page is pushed onto this page's own navigation stack.
                await Navigation.PushAsync(new MostImportantRulesView());
            }
            else
            {
                await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
            }
        }

        /// <summary>
        /// Switches the tabbed view to tab index 2. The direct cast requires this page to sit two
        /// levels below a TabbedMainView and throws InvalidCastException otherwise.
        /// </summary>
        private void GoToGuidelines_Click(Object sender, EventArgs args)
        {
            ((TabbedMainView)Parent.Parent).GoToPage(2);
        }

        /// <summary>
        /// The same hop to the tabbed view as GoToGuidelines_Click, selecting tab index 4.
        /// </summary>
        private void GoToSettings_Click(Object sender, EventArgs args)
        {
            ((TabbedMainView)Parent.Parent).GoToPage(4);
        }

    }
}
