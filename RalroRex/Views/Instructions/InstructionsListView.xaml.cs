/*
 * This Xamarin.Forms page lists instruction roles, taken from the Sitecore services when the
 * device is online and from the local database when it is not. Online, it refreshes the login
 * session, shows the remote roles and saves them locally. It then starts a background pass that
 * caches the most important rules, each role's image and each role's instructions. The
 * _IsLocalContent flag records which source filled the list, and taps open a detail view only once
 * reachable content is confirmed.
 */
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Instructions;
using RalroRex.Services.Sitecore.Instructions.Models;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Views.Instructions;
using RalroRex.Views.Tabbed;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;

namespace RalroRex.Views.Instructions
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionsListView : ContentPage
    {
        /// <summary>
        /// Set to true only by an offline load, so OnAppearing keeps retrying LoadList until an
        /// online load replaces the local list.
        /// </summary>
        private bool _IsLocalContent = false;

        public InstructionsListView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            // LoadList is async void and is not awaited, so the constructor returns before the
            // list is filled.
            LoadList();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A list loaded online is not fetched again each time the page appears; only an
            // offline list is retried.
            if (_IsLocalContent) LoadList();
        }

        // Load Instructions List
        public async void LoadList()
        {
            var connexionInspector = new ConnexionInspector();

            if(connexionInspector.IsConnectedToInternet())
            {
                // The session check finishes before the role request is sent.
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());
                _IsLocalContent = false;

                List<RoleModel> roles = await new Roles().GetRolList(PersistanceManager.GetLanguageName());
                // Online the list holds RoleModel items and offline it holds InstructionRoleLocal
                // items; Instruction_Click tells them apart by type.
                InstructionList.ItemsSource = roles;
                // Roles are saved before the background pass starts, so a later offline load finds
                // them even if instruction caching fails.
                await SitecoreRolesToLocal(roles);

                // Not awaited: the page stays usable while content downloads, and failures are
                // caught inside the method.
                BackGroundLoadContent(roles);
            }
            else
            {
                _IsLocalContent = true;
                InstructionList.ItemsSource = await App.Database.GetRoleList(PersistanceManager.GetLanguageName());
            }
        }

        /// <summary>
        /// Any exception from the rules fetch, an instruction fetch or a database update ends the
        /// whole pass and skips the FinishToDownload call; only a console message is written.
        /// </summary>
        private async void BackGroundLoadContent(List<RoleModel> roles)
        {

            try
            {
                var mostImportantRuleModels = await new MostImportantRules().GetMostImportantRuleList(PersistanceManager.GetLanguageName());
                var mostImportantRuleLocals = new List<MostImportantRuleLocal>();
                foreach (var item in mostImportantRuleModels)
                {
                    mostImportantRuleLocals.Add(new MostImportantRuleLocal()
                    {
                        AccordionTitle = item.AccordionTitle,
                        AccordionDescription = item.AccordionDescription,
                        Language = PersistanceManager.GetLanguageName()
                    });
                }
                await App.Database.UpdateMostImportantRuleList(mostImportantRuleLocals);

                // Roles are handled one at a time in list order, and each role's stored
                // instructions are replaced for that role and the current language.
                foreach (var role in roles)
                {
                    try
                    {
                        // Only warms the image cache, kept for 90 days, so role images still show
                        // offline; a failed download leaves only that image out, and the role's
                        // instructions are still cached.
                        await ImageService.Instance.LoadUrl(role.Image, TimeSpan.FromDays(90)).DownloadOnlyAsync();
                    }
                    catch (Exception)
                    {
                    }



                    List<InstructionModel> instructions = await new Services.Sitecore.Instructions.Instructions().GetInstructionList(role.SitecoreId, PersistanceManager.GetLanguageName());

                    List<InstructionLocal> locals = new List<InstructionLocal>();
                    foreach (InstructionModel item in instructions)
                    {
                        // The button data is stored as a JSON string because the local row keeps
                        // it as text.
                        string buttons = JsonConvert.SerializeObject(item.Buttons);
                        locals.Add(new InstructionLocal()
                        {
                            SitecoreId = item.SitecoreId,
                            ParentSitecoreId = role.SitecoreId,
                            Text = item.Text,
                            HasButtons = item.HasButtons,
                            KindOfCell = item.KindOfCell,
                            Buttons = buttons,
                            Language = PersistanceManager.GetLanguageName()
                        });
                    }
                    await App.Database.UpdateLocalInstructionList(locals, role.SitecoreId, PersistanceManager.GetLanguageName());
                }

                ((TabbedMainView)this.Parent.Parent).FinishToDownload("Instructions");
            }
            catch
            {
                Console.WriteLine("ERROR - Donwload not completed");
            }
        }

        /// <summary>
        /// Each remote role becomes a local row tagged with the current language, and the whole set
        /// is passed to UpdateRoleList for that language.
        /// </summary>
        private async Task SitecoreRolesToLocal(List<RoleModel> sitecoreRoles)
        {
            var locals = new List<InstructionRoleLocal>();
            foreach (var item in sitecoreRoles)
            {
                locals.Add(new InstructionRoleLocal()
                {
                    SitecoreId = item.SitecoreId,
                    Language = PersistanceManager.GetLanguageName(),
                    Title = item.Title,
                    Image = item.Image
                });
            }

            await App.Database.UpdateRoleList(locals, PersistanceManager.GetLanguageName());
        }

        // Navigation functions
        public async void Instruction_Click(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end raises this handler again with no selection,
            // and the null check makes that second call do nothing.
            object selectedItem = ((ListView)sender).SelectedItem;
            if (selectedItem != null)
            {
                var connexionInspector = new ConnexionInspector();

                // An item from the offline list opens only if its instructions are stored locally;
                // the connection state is not checked.
                if (selectedItem is InstructionRoleLocal)
                {
                    InstructionRoleLocal role = (InstructionRoleLocal)selectedItem;

                    if (await App.Database.HasLocalInstructionContent(role.SitecoreId, PersistanceManager.GetLanguageName()))
                    {
                        await Navigation.PushAsync(new InstructionDetailView(role.SitecoreId, role.Title));
                    }
                    else
                    {
                        await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
                    }
                }
                else
                {
                    RoleModel role = (RoleModel)selectedItem;
                    // An online item opens straight away when connected. Otherwise it falls back
                    // to local content, so offline with cached instructions it navigates, and
                    // without them it shows the no-connection alert.
                    bool contentReady = connexionInspector.IsConnectedToInternet();
                    if (!contentReady) contentReady = await App.Database.HasLocalInstructionContent(role.SitecoreId, PersistanceManager.GetLanguageName());

                    if (contentReady)
                    {
                        await Navigation.PushAsync(new InstructionDetailView(role.SitecoreId, role.Title));
                    }
                    else
                    {
                        await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
                    }
                }

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
