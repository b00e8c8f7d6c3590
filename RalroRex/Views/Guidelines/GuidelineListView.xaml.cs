/*
 * Fills the guideline list from the online service when connected, or from the local database when
 * not, and switches to a guest panel with a dynamic subheader when neither yields sections. After
 * an online load the sections and authority names are written locally, then a background pass
 * downloads each section's images and authority list into the local database and image cache
 * before notifying the tabbed parent that Guidelines finished downloading. _IsLocalContent, set by
 * LoadList, tells OnAppearing whether to reload. Taps open the detail page only when online or
 * when that section's authorities are already stored for the current language.
 */
using RalroRex.Cells;
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Guidelines;
using RalroRex.Services.Sitecore.Guidelines.Models;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Views.Guidelines;
using RalroRex.Views.Tabbed;
using RalroRex.Views.WebViewer;
using FFImageLoading;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Guidelines
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuidelineListView : ContentPage
	{
		/// <summary>
		/// True only after LoadList took the offline path. It starts false, so the OnAppearing that
		/// follows construction does not start a second load.
		/// </summary>
		private bool _IsLocalContent;
        public GuidelineListView()
		{
			InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            // LoadList is async void, so the constructor returns once the first await suspends and
            // the list fills in later.
            LoadList();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading only offline-sourced content lets a page shown from storage pick up online
            // data on a later appearance, while online content is not fetched again each time.
            if (_IsLocalContent)
            {
                LoadList();
            }
        }

        public async void LoadList()
        {
            var connexionInspector = new ConnexionInspector();
            var authorityTitleList = new List<string>();
            var isGuestContent = false;

            if (connexionInspector.IsConnectedToInternet())
            {
                // The stored credentials are checked against the session before requesting
                // sections.
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());
                var sections = await new Sections().GetSectionList(PersistanceManager.GetLanguageName());

                // Set before the emptiness check, so an online response with no sections still
                // counts as non-local and OnAppearing will not retry it.
                _IsLocalContent = false;

                if (sections != null && sections.Any())
                {
                    authorityTitleList = await new Authorities().GetAuthorityTitleList(PersistanceManager.GetCountryId(), PersistanceManager.GetCountryDisplayName(), PersistanceManager.GetLanguageName());
                    // Stored so the offline branch can rebuild the same subheader from
                    // GetAuthorityNames.
                    await App.Database.SetAuthorityNames(authorityTitleList);

                    // Online items are SectionModel and offline items are GuidelineSectionLocal;
                    // Guideline_Click tells the two apart by type.
                    GuidelinesList.ItemsSource = sections;
                    await SitecoreGuidelineSectionsToLocal(sections);

                    // Not awaited: the list shows at once while images and authorities are cached
                    // section by section.
                    BackGroundLoadContent(sections);
                }
                else
                {
                    (this.Parent.Parent as TabbedMainView).FinishToDownload("Guidelines");
                    // With no sections, the parent is notified here because the background pass
                    // that would do it never runs.
                    isGuestContent = true;
                }
            }
            else
            {
                _IsLocalContent = true;
                // Looked up by language and user, the same pair SitecoreGuidelineSectionsToLocal
                // stamps on each row.
                var localSections = await App.Database.GetGuidelineSectionList(PersistanceManager.GetLanguageName(), PersistanceManager.GetUser());
                if (localSections != null && localSections.Any())
                {
                    GuidelinesList.ItemsSource = localSections;
                    authorityTitleList = await App.Database.GetAuthorityNames();
                }
                else
                {
                    isGuestContent = true;
                }
            }

            if (isGuestContent)
            {
                GuidelinesList.IsVisible = false;
                GuestContent.IsVisible = true;

                var dynamicTextsSvc = new DynamicTexts();
                // Online, the guest subheader is fetched and saved under the key
                // GuidelinesGuestSubText for the current language; offline, the last saved text
                // for that language is shown.
                if (connexionInspector.IsConnectedToInternet())
                {
                    DynamicSubHeader.Text = await dynamicTextsSvc.GetGuidelinesSubheaderForGuestText(PersistanceManager.GetLanguageName());
                    await App.Database.SetOfflineText("GuidelinesGuestSubText", PersistanceManager.GetLanguageName(), DynamicSubHeader.Text);
                }
                else
                {
                    DynamicSubHeader.Text = await App.Database.GetOfflineText("GuidelinesGuestSubText", PersistanceManager.GetLanguageName());
                }
            }
            else
            {
                // Names are joined with " and ", e.g. ["A", "B", "C"] gives "For inspections by A
                // and B and C"; an empty list leaves just "For inspections by ".
                var authorities = "For inspections by ";
                for (int i = 0; i < authorityTitleList.Count; i++)
                {
                    if (i != 0)
                    {
                        authorities += " and ";
                    }
                    authorities += authorityTitleList[i];
                }
                this.SubHeader.Text = authorities;
            }
        }

        /// <summary>
        /// Sections are handled one at a time: section image, then its authority list, then each
        /// authority image, then the list is stored. The parent is notified only after the last
        /// section.
        /// </summary>
        private async void BackGroundLoadContent(List<SectionModel> sections)
        {
            foreach (var section in sections)
            {
                try
                {
                    // Images go into the FFImageLoading cache for 90 days so cells and the detail
                    // page can show them offline. A failed download leaves only that image out;
                    // the section's authorities and the remaining sections are still cached.
                    await ImageService.Instance.LoadUrl(section.Image, TimeSpan.FromDays(90)).DownloadOnlyAsync();
                }
                catch (Exception)
                {
                }

                var authoritiesResult = await new Authorities().GetAuthorityList(PersistanceManager.GetCountryId(), PersistanceManager.GetCountryDisplayName(), section.SitecoreId, PersistanceManager.GetLanguageName());

                foreach(var authority in authoritiesResult)
                {
                    try
                    {
                        await ImageService.Instance.LoadUrl(authority.AuthorityImage, TimeSpan.FromDays(90)).DownloadOnlyAsync();
                    }
                    catch(Exception)
                    {
                        // As with the section image, the authorities are stored without it.
                    }
                }

                // The whole authority list is kept as one JSON string per section and language.
                var jsonString = JsonConvert.SerializeObject(authoritiesResult);

                var authoritiesLocal = new AuthoritiesLocal()
                {
                    ParentSitecoreId = section.SitecoreId,
                    Values = jsonString,
                    Language = PersistanceManager.GetLanguageName()
                };

                // Keyed by section id and language, the same pair HasLocalAuthoritiesContent
                // checks before opening a section offline.
                await App.Database.UpdateLocalAuthoritiesList(authoritiesLocal, section.SitecoreId, PersistanceManager.GetLanguageName());
            }

            (this.Parent.Parent as TabbedMainView).FinishToDownload("Guidelines");
        }

        /// <summary>
        /// Copies each online section into a local row stamped with the current language and user,
        /// then passes the full list to the database in one call.
        /// </summary>
        private async System.Threading.Tasks.Task SitecoreGuidelineSectionsToLocal(List<SectionModel> sitecoreSections)
        {
            var localGLSections = new List<GuidelineSectionLocal>();

            foreach (var item in sitecoreSections)
            {
                localGLSections.Add(new GuidelineSectionLocal
                {
                    SitecoreId = item.SitecoreId,
                    Title = item.Title,
                    Image = item.Image,
                    Language = PersistanceManager.GetLanguageName(),
                    User = PersistanceManager.GetUser()
                });
            }

            await App.Database.UpdateGuidelineSectionList(localGLSections, PersistanceManager.GetLanguageName(), PersistanceManager.GetUser());
        }

        /// <summary>
        /// Online, opens the request-access page in a web view using a link fetched for the current
        /// language; offline, shows the no-connection alert.
        /// </summary>
        public async void RequestAccess_Click(object sender, EventArgs e)
        {
            var connexionInspector = new ConnexionInspector();

            if (connexionInspector.IsConnectedToInternet())
            {
                var dynamicLinkSvc = new OtherSettings();
                var webviewlink = await dynamicLinkSvc.GetRequestAccessLink(PersistanceManager.GetLanguageName());
                await Navigation.PushAsync(new WebViewerView("Request TALDAREN Dawn Raid Assistant access", webviewlink, false, true));
            }
            else
            {
                await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
            }
        }

        /// <summary>
        /// Opens the detail page for the selected section, then clears the selection so the same
        /// row can be tapped again.
        /// </summary>
        public async void Guideline_Click(object sender, SelectedItemChangedEventArgs e)
        {
            var item = ((ListView)sender).SelectedItem;
            // Clearing SelectedItem at the end raises this event again with a null item, which
            // this check ignores.
            if (item != null)
            {
                var connexionInspector = new ConnexionInspector();
                // Items from local storage can open only when their authorities are stored;
                // connectivity is not checked for them.
                if (item is GuidelineSectionLocal)
                {
                    var section = (GuidelineSectionLocal)item;
                    if (await App.Database.HasLocalAuthoritiesContent(section.SitecoreId, PersistanceManager.GetLanguageName()))
                    {
                        await Navigation.PushAsync(new GuidelineDetailView(section.SitecoreId, section.Title));
                    }
                    else
                    {
                        await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
                    }
                }
                else
                {
                    var section = (SectionModel)item;
                    // Online items open directly when connected; otherwise they fall back to the
                    // stored authorities, as local items do.
                    var contentReady = connexionInspector.IsConnectedToInternet();
                    if (!contentReady)
                    {
                        contentReady = await App.Database.HasLocalAuthoritiesContent(section.SitecoreId, PersistanceManager.GetLanguageName());
                    }
                    if (contentReady)
                    {
                        await Navigation.PushAsync(new GuidelineDetailView(section.SitecoreId, section.Title));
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
