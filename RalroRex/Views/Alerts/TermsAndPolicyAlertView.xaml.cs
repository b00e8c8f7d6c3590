/*
 * Asks the user to accept the legal terms before continuing to the guest page or the login page,
 * with wording chosen by whether the user is a guest. The terms and privacy buttons fetch the
 * document, push it onto the caller's navigation and then close the popup. A busy flag shared by
 * these buttons makes taps wait out an action in progress, and each first checks the connection,
 * showing an alert on this popup when offline.
 */
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Views.Legal_Information;
using RalroRex.Views.Login;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Alerts
{
    public partial class TermsAndPolicyAlertView : PopupPage
    {
        /// <summary>
        /// Set while a button's async work runs so taps on the other guarded buttons are ignored;
        /// cleared after the work ends, or straight away when offline.
        /// </summary>
        private bool _IsBusy;
        private bool _IsGuest;
        private INavigation _Navigation;

        /// <summary>
        /// navigation belongs to the page under the popup, so pages are pushed there and appear
        /// once the popup is closed.
        /// </summary>
        public TermsAndPolicyAlertView(INavigation navigation, bool isGuest)
        {
            InitializeComponent();
            this._IsGuest = isGuest;
            this._Navigation = navigation;
            this._IsBusy = false;

            if (this._IsGuest)
            {
                ContentText.Text = "By clicking \"Accept\" you are agreeing to the Terms & Conditions and Privacy Policy of this application.";
            }
            else
            {
                ContentText.Text = "By clicking \"Accept\" you are agreeing to share your Law-Now account information with this application.\r\n\r\nYou also agree to the Terms & Conditions and Privacy Policy of this application.";
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Prevent hardware back button action.
            // Return true if you want to disable hardware back, false otherwise.
            return true;
        }

        // ### Methods for supporting animations in your popup page ###

        // Invoked after custom animation end
        protected override void OnAppearingAnimationEnd()
        {
            this.Content.FadeTo(1);
        }

        // Invoked before custom animation begin
        protected override void OnDisappearingAnimationBegin()
        {
            this.Content.FadeTo(1);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        private async void TermsAndConditions_Click(Object sender, EventArgs e)
        {
            if (!this._IsBusy)
            {
                if (CheckConnexion())
                {
                    _IsBusy = true;
                    // Fetched with a null language, whereas the settings screen passes the stored
                    // language name; the view gets false where the settings screen passes true.
                    var termsAndConditions = await new LegalInformation().GetTermsAndConditions(null);
                    await _Navigation.PushAsync(new LegalInformationView(termsAndConditions.Title, termsAndConditions.Content, false));
                    // The popup is closed only after the new page has been pushed.
                    await PopupNavigation.Instance.PopAsync(true);
                }
                _IsBusy = false;
            }
        }

        private async void PrivacyPolicy_Click(Object sender, EventArgs e)
        {
            if (!this._IsBusy)
            {
                if (CheckConnexion())
                {
                    _IsBusy = true;
                    var privacyPolicy = await new LegalInformation().GetPrivacyPolicy(null);
                    await _Navigation.PushAsync(new LegalInformationView(privacyPolicy.Title, privacyPolicy.Content, false));
                    await PopupNavigation.Instance.PopAsync(true);
                }
                _IsBusy = false;
            }
        }

        /// <summary>
        /// Decline skips the busy check and only closes the popup, with no navigation.
        /// </summary>
        private async void Decline_Click(Object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void Accept_Click(Object sender, EventArgs e)
        {
            if (!this._IsBusy)
            {
                if (CheckConnexion())
                {
                    _IsBusy = true;
                    
                    // Guests continue to GuestView, everyone else to LoginView; both are pushed
                    // onto the caller's navigation.
                    if (_IsGuest)
                    {
                        await _Navigation.PushAsync(new GuestView(false));
                    }
                    else
                    {
                        await _Navigation.PushAsync(new LoginView(true));
                    }

                    await PopupNavigation.Instance.PopAsync(true);
                }
                _IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the settings view model, shows the inspector's own message with DisplayAlert on
        /// this popup instead of sending a message; returns false when offline.
        /// </summary>
        public bool CheckConnexion()
        {
            var inspector = new ConnexionInspector();

            if (inspector.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                DisplayAlert("Error", inspector.NoConnectionMessage, "OK");
            }

            return false;
        }
    }
}
