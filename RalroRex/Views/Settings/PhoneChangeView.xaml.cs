/*
 * Edits the stored phone number and prefix: both are loaded into the entries on construction, and
 * when the page is closed via the navigation bar they are saved and announced with a "PhoneChange"
 * message only if either differs from storage.
 */
using System;
using RalroRex.LocalStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneChangeView : ContentPage
    {
        public PhoneChangeView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            PhoneNumberEntry.Text = PersistanceManager.GetPhoneNumber();
            PhonePrefixEntry.Text = PersistanceManager.GetPhonePrefix();
        }

        private void NavigationBar_Click(object sender, EventArgs e)
        {
            // Comparing against storage means unchanged values cause no save and no message.
            if (PhoneNumberEntry.Text != PersistanceManager.GetPhoneNumber() || PhonePrefixEntry.Text != PersistanceManager.GetPhonePrefix())
            {
                PersistanceManager.SetPhone(PhoneNumberEntry.Text, PhonePrefixEntry.Text);
                MessagingCenter.Send(this, "PhoneChange");
            }
            Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false keeps the default back handling, which leaves the page without
            // saving edits.
            return false;
        }
    }
}
