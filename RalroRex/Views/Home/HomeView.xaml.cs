using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Utils.Interfaces;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Services.Sitecore.Settings.Models;
using RalroRex.LocalStorage;
using RalroRex.Views;
using RalroRex.Views.Home;
using RalroRex.Views.Tabbed;

namespace RalroRex.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// Set while an alert tap is being handled, so taps arriving during the animation and
        /// navigation are ignored.
        /// </summary>
        private bool _IsButtonClicked;
        /// <summary>
        /// True once cached texts are on screen; OnAppearing uses it to retry the online load.
        /// </summary>
        private bool _IsOffline;

        public HomeView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _IsOffline = false;
            // Not awaited, so the constructor returns while content loads; a failed online load
            // shows the cached texts.
            LoadOnlineContent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared each time the page shows again, such as on return from the pushed page, so
            // the button responds again.
            _IsButtonClicked = false;

            // Retries online content only when the last load fell back to the cache, so a page
            // that loaded online is not fetched again.
            if(_IsOffline)
            {
                LoadOnlineContent();
            }
        }

        /// <summary>
        /// Tries the server first; if there is no connection or any step throws, it shows the
        /// cached texts instead. It then reveals the content either way.
        /// </summary>
        async Task LoadOnlineContent()
        {
            var connexionInspector = new ConnexionInspector();
            var isConnected = connexionInspector.IsConnectedToInternet();

            if (isConnected)
            { 
                try
                {
                    // The session check comes first, so if it throws, no texts are fetched and the
                    // cache is used.
                    await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());

                    var dynamicText = new DynamicTexts();
                    this.NavigationSubTitle.Text = await dynamicText.GetHomePageText(PersistanceManager.GetLanguageName());
                    this.PannicButtonText.Text = await dynamicText.GetPannicButtonText(PersistanceManager.GetLanguageName());

                    // The country's default email and phone are stored for use outside this page.
                    CountrySettingsModel countrySettings = await new CountrySettings().GetCountrySettings(PersistanceManager.GetCountryId());

                    PersistanceManager.SetDefaultEmail(countrySettings.CountryDefaultEmailTo);
                    PersistanceManager.SetDefaultPhone(countrySettings.CountryDefaultPhone);

                    // Caches each text under its key and the current language, so a later offline
                    // load shows the last texts that loaded online.
                    await App.Database.SetOfflineText("HomeSubText", PersistanceManager.GetLanguageName(), NavigationSubTitle.Text);
                    await App.Database.SetOfflineText("PanicButtonText", PersistanceManager.GetLanguageName(), PannicButtonText.Text);
                    ((TabbedMainView)this.Parent.Parent).FinishToDownload("Home");

                    _IsOffline = false;
                }
                catch (Exception)
                {
                    // A failed online load falls back to the cached texts, as offline does.
                    isConnected = false;
                }
            }
            // When a retry fails while cached texts are already shown, they are not read again.
            if (!isConnected && !_IsOffline)
            {
                this.NavigationSubTitle.Text = await App.Database.GetOfflineText("HomeSubText", PersistanceManager.GetLanguageName());
                this.PannicButtonText.Text = await App.Database.GetOfflineText("PanicButtonText", PersistanceManager.GetLanguageName());

                _IsOffline = true;
            }

            // Runs on every path, so the loading indicator is hidden whether texts came online,
            // from the cache or neither.
            this.LoadingIndicator.IsVisible = false;
            this.HomeContent.IsVisible = true;
            await this.HomeContent.FadeTo(1, 300);
        }

        public async void BigAlertClickAsync(object sender, EventArgs args)
        {
            if (!this._IsButtonClicked)
            {
                this._IsButtonClicked = true;
                var analytics = DependencyService.Get<IFirebaseAnalytics>();
                var eventProperties = new Dictionary<string, string>();
                eventProperties.Add("Country", PersistanceManager.GetCountryDisplayName());
                eventProperties.Add("Language", PersistanceManager.GetLanguageName());
                eventProperties.Add("User", PersistanceManager.GetUser());
                analytics.LogEvent("AlertButtonPressed", eventProperties);

                // The grow-and-shrink pulse, 250 ms each way, plays before navigation starts.
                await this.BigButton.ScaleTo(1.25, 250);
                await this.BigButton.ScaleTo(1, 250);

                await this.Navigation.PushAsync(new HomeCTAView());

                // Clears the guard after navigating, as does OnAppearing when the page shows
                // again.
                this._IsButtonClicked = false; 
            }
        }
    }
}
