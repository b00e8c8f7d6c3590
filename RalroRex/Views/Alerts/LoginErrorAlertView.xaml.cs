/*
 * Shows a popup after a failed login that lists three likely causes, each linking to an address
 * read from OtherSettings. The hardware back button is blocked, so the OK button, which pops the
 * popup, is the only way out.
 */
using RalroRex.Services.Sitecore.Settings;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Alerts
{
    public partial class LoginErrorAlertView : PopupPage
    {
        public LoginErrorAlertView()
        {
            InitializeComponent();

            OtherSettings settings = new OtherSettings();

            // StepsLabel gets HTML markup: an ordered list whose items link to the
            // forgotten-password, verify-account and upgrade-account addresses.
            StepsLabel.Text = "<ol>"
                                + "<li>Have you <a href=" + settings.GetForgotPasswordUrl() + ">forgotten your password</a>?<br></li>"
                                + "<li>Have you recently subscribed and forgotten to <a href=" + settings.GetVerifyYourAccountLink() + ">verify your account</a>?<br></li>"
                                + "<li>Did you create your account before December 2014 ? If so you will need to <a href=" + settings.UpgradeYourAccountLink() + ">upgrade your account</a></li>"
                                + "</ol>";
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
            // Brings the content to full opacity once the entry animation has finished.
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

        /// <summary>
        /// Closes this popup with animation; the only exit, since OnBackButtonPressed returns true.
        /// </summary>
        private async void Ok_Click(Object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
