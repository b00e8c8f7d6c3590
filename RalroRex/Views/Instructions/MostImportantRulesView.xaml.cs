/*
 * Shows a list of rules as expandable label boxes. When the device is online, it refreshes the
 * login session, fetches the rules for the current language from the server, saves them to the
 * local database, shows them, and logs an analytics event. When offline, it shows the rules saved
 * earlier for that same language. The loading spinner is hidden once either path has finished.
 */
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Instructions;
using RalroRex.Services.Sitecore.Instructions.Models;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Utils.Components;
using RalroRex.Utils.Interfaces;
using RalroRex.Views.Tabbed;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MostImportantRulesView : ContentPage
    {
        public MostImportantRulesView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // LoadList is started but not awaited, so the constructor returns at once. The boxes
            // and the hidden spinner appear later, when the async work completes.
            LoadList();
        }

        private async void LoadList()
        {
            ConnexionInspector connexionInspector = new ConnexionInspector();

            if (connexionInspector.IsConnectedToInternet())
            {
                // The session check is awaited before the rule list is requested, so the fetch
                // only starts after it has finished.
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());


                List<MostImportantRuleModel> rulelist = await new MostImportantRules().GetMostImportantRuleList(PersistanceManager.GetLanguageName());
                // The rules are saved locally before any box is shown. This is what later gives
                // the offline branch rows to read for this language.
                await SitecoreMostImportantRulesToLocal(rulelist);

                foreach (MostImportantRuleModel value in rulelist)
                {
                    ContentContainer.Children.Add(new ExpandableLabelBox()
                    {
                        Title = value.AccordionTitle,
                        ContentText = value.AccordionDescription
                    });
                }

                // The analytics event is logged only on the online path. It carries the current
                // country display name and language name.
                IFirebaseAnalytics firebaseAnalytics = DependencyService.Get<IFirebaseAnalytics>();

                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Country", PersistanceManager.GetCountryDisplayName());
                properties.Add("Language", PersistanceManager.GetLanguageName());

                firebaseAnalytics.LogEvent("OpenMostImportantRules", properties);
            }
            else
            {
                // The offline list is filtered by the current language name, matching the Language
                // value written when the rules were saved.
                List<MostImportantRuleLocal> rulelist = await App.Database.GetMostImportantRuleList(PersistanceManager.GetLanguageName());
                foreach (MostImportantRuleLocal value in rulelist)
                {
                    ContentContainer.Children.Add(new ExpandableLabelBox()
                    {
                        Title = value.AccordionTitle,
                        ContentText = value.AccordionDescription
                    });
                }
            }

            // Both branches reach this point, so the spinner stops only after the boxes are added.
            SpinnerLoader.IsRunning = false;
            SpinnerLoader.IsVisible = false;
        }

        private async Task SitecoreMostImportantRulesToLocal(List<MostImportantRuleModel> sitecoreMostImportantRules)
        {
            List<MostImportantRuleLocal> mostImportantRules = new List<MostImportantRuleLocal>();
            foreach (MostImportantRuleModel model in sitecoreMostImportantRules)
            {
                mostImportantRules.Add(new MostImportantRuleLocal()
                {
                    AccordionTitle = model.AccordionTitle,
                    AccordionDescription = model.AccordionDescription,
                    Language = PersistanceManager.GetLanguageName()
                });
            }
            // Every rule is passed in one call with only title and description copied, and the
            // language they were read in; the stored rows hold nothing else from the server model.
            await App.Database.UpdateMostImportantRuleList(mostImportantRules);

        }

        /// <summary>
        /// The cast requires the page's grandparent to be a TabbedMainView; any other hierarchy
        /// makes the cast throw. GoToPage is given tab index 2.
        /// </summary>
        private void GoToGuidelines_Click(object sender, System.EventArgs args)
        {
            ((TabbedMainView)this.Parent.Parent).GoToPage(2);
        }

        private void NavigationBar_Click(object sender, System.EventArgs e)
        {
            // The pop is not awaited, so this handler returns before the navigation finishes.
            Navigation.PopAsync();
        }
    }
}
