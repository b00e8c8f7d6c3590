/*
 * Code-behind for a guest page that builds its GuestViewModel over the page's navigation and turns
 * two MessagingCenter messages from that view model into alerts. It listens only between appearing
 * and disappearing, and on leaving sends "NotShowAlert" before dropping both subscriptions. Picker
 * changes are copied into the view model's LanguageIndex.
 */
using RalroRex.Models.Connexion;
using RalroRex.ViewModels.Login;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestView : ContentPage
    {
        public GuestView(bool isSettings = false)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            BindingContext = new GuestViewModel(Navigation, isSettings);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<GuestViewModel>(this, "ShowPopupError", ShowPopupError);
            MessagingCenter.Subscribe<GuestViewModel>(this, "NoConnectionAlert", NoConnectionAlert);

            // remove item source selection highlight on previous view
            if (LanguagePicker.ItemsSource.Count > 0)
            {
                // An index of -1 clears the picker's selection, so a page shown again starts with
                // nothing selected.
                LanguagePicker.SelectedIndex = -1;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "NotShowAlert");
            // These removals match the subscriptions in OnAppearing, so a hidden page shows no
            // alerts.
            MessagingCenter.Unsubscribe<GuestViewModel>(this, "ShowPopupError");
            MessagingCenter.Unsubscribe<GuestViewModel>(this, "NoConnectionAlert");
        }

        public void ShowPopupError(GuestViewModel sender)
        {
            DisplayAlert("Error", "You must select a Country and a Language to continue", "OK");
        }

        public void NoConnectionAlert(GuestViewModel sender)
        {
            // A new inspector is made on each call only to read its no-connection message text.
            ConnexionInspector connexionInspector = new ConnexionInspector();
            DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
        }


        public void SelectedCountry_Change(System.Object sender, System.EventArgs args) {
            ((GuestViewModel)BindingContext).LanguageIndex = LanguagePicker.SelectedIndex;
        }
	}
}
