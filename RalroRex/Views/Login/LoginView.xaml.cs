/*
 * Login page whose view model gets the page's Navigation and the inverse of hideSubNav; the flag
 * either hides the SubNavigation element or hides the navigation bar. While on screen it shows an
 * error alert when the view model sends "NoConnectionAlert", and on leaving it sends
 * "NotShowAlert".
 */
using RalroRex.Models.Connexion;
using RalroRex.Utils.Components;
using RalroRex.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        public LoginView(bool hideSubNav = true)
        {
            InitializeComponent();
            // The flag is inverted here, so the default (true) passes false to the view model.
            BindingContext = new LoginViewModel(Navigation, !hideSubNav);

            if (hideSubNav)
            {
                SubNavigation.IsVisible = false;
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetBackButtonTitle(this, "");
            }

            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the Unsubscribe in OnDisappearing, so alerts appear only while this page
            // is on screen.
            MessagingCenter.Subscribe<LoginViewModel>(this, "NoConnectionAlert", NoConnectionAlert);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The sender is this page, so receivers must subscribe with LoginView as the sender
            // type.
            MessagingCenter.Send(this, "NotShowAlert");
            MessagingCenter.Unsubscribe<LoginViewModel>(this, "NoConnectionAlert");
        }

        public void NoConnectionAlert(object sender)
        {
            var connexionInspector = new ConnexionInspector();
            DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
        }

        private void NavigationBar_Click(object sender, System.EventArgs e)
        {
            // Closes by popping the modal stack, so this only returns somewhere when the page was
            // pushed modally.
            Navigation.PopModalAsync();
        }
    }
}
