/*
 * Serves as a startup screen: building the page starts an automatic sign-in with stored
 * credentials, and if that is not possible it reveals a login button and a guest button. Both
 * buttons perform an anonymous sign-in and then push a terms-and-policy popup, with a busy flag
 * blocking extra taps while a request runs. A displayAlert flag is set after sign-in and cleared
 * by a "NotShowAlert" message from LoginView or GuestView. While it stays set, OnAppearing shows
 * the popup again whenever the page returns. Analytics and crash reporting are switched off each
 * time the page appears.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalroRex.Utils.Helpers;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Login;
using Rg.Plugins.Popup.Services;
using RalroRex.LocalStorage;
using RalroRex.Services.Sitecore.Custom_Events;
using RalroRex.Views.Tabbed;
using RalroRex.Views.Alerts;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace RalroRex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSelectorView : ContentPage
    {

        /// <summary>
        /// Set while a button handler awaits its sign-in and cleared when it finishes, so a second
        /// tap in that time does nothing.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// While true, OnAppearing pushes the terms popup again.
        /// </summary>
        private bool displayAlert;
        /// <summary>
        /// Passed to the terms popup so it can tell the guest path from the login path.
        /// </summary>
        private bool isGuest;


        public LoginSelectorView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            // Not awaited, so the constructor returns while the stored-credential sign-in
            // continues; the main page may be replaced, or the choices revealed, later.
            CheckLog();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clears the busy flag each time the page shows, so the buttons respond after
            // returning here.
            isBusy = false;

            // Disable Analytics/crash until accepting terms
            Analytics.SetEnabledAsync(false);
            Crashes.SetEnabledAsync(false);

            if (displayAlert)
            {
                // Reopens the popup when the user comes back before a NotShowAlert message
                // arrived, using the guest choice recorded by the last button tapped.
                PopupNavigation.Instance.PushAsync(new TermsAndPolicyAlertView(Navigation, isGuest));
            }
        }

        async void Login_Click(object sender, EventArgs e)
        {
            if(isBusy==false)
            {
                isBusy = true;

                ConnexionInspector conn = new ConnexionInspector();
                if (conn.IsConnectedToInternet())
                {
                    LoginSitecore login = new LoginSitecore();
                    if (await login.DoLoginAnonymous())
                    {
                        displayAlert = true;
                        isGuest = false;

                        // The handler unsubscribes itself, so only the first NotShowAlert from a
                        // LoginView after this tap clears the flag.
                        MessagingCenter.Subscribe<LoginView>(this, "NotShowAlert", (lSender) => {
                            displayAlert = false;
                            // Clean messaging center prop
                            MessagingCenter.Unsubscribe<LoginView>(this, "NotShowAlert");
                        });

                        await PopupNavigation.Instance.PushAsync(new TermsAndPolicyAlertView(Navigation, isGuest));
                    }
                    else
                    {
                        // Reached when the anonymous sign-in reports failure even though a
                        // connection was found.
                        await DisplayAlert("Error", "An unexpected error has occurred, please try to access later", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Error", conn.NoConnectionMessage, "OK");
                }

                // Reached after success and after both error branches, re-enabling the buttons.
                isBusy = false;
            }
        }



        /// <summary>
        /// Same steps as Login_Click, except it marks the flow as guest and listens for
        /// NotShowAlert from GuestView.
        /// </summary>
        async void Guest_Click(object sender, EventArgs e)
        {
            if (isBusy == false)
            {
                isBusy = true;

                ConnexionInspector conn = new ConnexionInspector();
                if (conn.IsConnectedToInternet())
                {
                    LoginSitecore login = new LoginSitecore();
                    if (await login.DoLoginAnonymous())
                    {
                        displayAlert = true;
                        isGuest = true;

                        MessagingCenter.Subscribe<GuestView>(this, "NotShowAlert", (lSender) => {
                            displayAlert = false;
                            // Clean messaging center prop
                            MessagingCenter.Unsubscribe<GuestView>(this, "NotShowAlert");
                        });

                        await PopupNavigation.Instance.PushAsync(new TermsAndPolicyAlertView(Navigation, isGuest));
                    }
                    else
                    {
                        await DisplayAlert("Error", "An unexpected error has occurred, please try to access later", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Error", conn.NoConnectionMessage, "OK");
                }

                isBusy = false;
            }
        }

        /// <summary>
        /// Any exception in the steps below is caught and falls back to showing the choices.
        /// </summary>
        public async void CheckLog()
        {
            try 
            {
                var user = PersistanceManager.GetUser();
                var pass = PersistanceManager.GetPassword();
                var country = PersistanceManager.GetCountryId();

                // All three stored values must be non-null; if any is missing there is no saved
                // session and the user picks a way in.
                if (user != null && pass != null && country != null)
                {
                    ConnexionInspector conn = new ConnexionInspector();
                    if (conn.IsConnectedToInternet())
                    {
                        LoginSitecore login = new LoginSitecore();

                        if (await login.DoLoginOnSitecore(user, pass))
                        {
                            // Anonymous stored credentials skip login tracking and the contact
                            // fetch but still open the main view.
                            if (!login.IsAnonymous(user, pass))
                            {
                                // Track Login
                                LoginTracker loginTracker = new LoginTracker();
                                await loginTracker.TrackLogin();

                                // Get the contact
                                ContactInformation contactInformation = new ContactInformation();
                                var contact = await contactInformation.GetContact();
                                PersistanceManager.SetContactSettings(contact.FirstName, contact.LastName, contact.Name, contact.Organisation, contact.JobTitle, contact.Role, contact.GeoLocation, contact.IndustrySector, contact.BestAtTALDAREN);
                            }

                            //Go to MainPage
                            Application.Current.MainPage = new MainNavigationPage(new TabbedMainView(false));
                        }
                        else
                        {
                            // The server rejected the stored credentials, so the user chooses
                            // again.
                            ShowLoginChoices();
                        }
                    }
                    else
                    {
                        // When offline with saved credentials, the main view opens without
                        // contacting the server, after a one-second pause.
                        await Task.Delay(1000);

                        //Go to MainPage
                        Application.Current.MainPage = new MainNavigationPage(new TabbedMainView(false));
                    }
                }
                else
                {
                    ShowLoginChoices();
                }
            }
            catch
            {
                ShowLoginChoices();
            }
        }

        /// <summary>
        /// Fades the loading indicator out over 100 ms and hides it before showing the content and
        /// fading it in, so the two are not shown together.
        /// </summary>
        private async void ShowLoginChoices()
        {
            await LoadingIndicator.FadeTo(0, 100);
            LoadingIndicator.IsVisible = false;
            ContentContainer.IsVisible = true;
            await ContentContainer.FadeTo(1, 100);
        }
    }
}
