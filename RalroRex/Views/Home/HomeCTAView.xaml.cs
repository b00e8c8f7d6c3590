/*
 * Runs a home page whose buttons phone or email for emergency support, show a disclaimer, or
 * switch to the instructions tab. Both contact buttons first check the stored country and show a
 * refusal popup for "Other"; otherwise they act, then log an analytics event built from stored
 * settings. After a call, a follow-up prompt opens one second later. After a successful email
 * send, a flag makes that prompt open the next time the page appears instead. Either prompt can
 * move the parent tabbed page to its instructions tab.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalroRex.Models.Email;
using RalroRex.LocalStorage;
using RalroRex.Utils.Interfaces;
using System.Collections.Generic;

using Plugin.Connectivity;

namespace RalroRex.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCTAView : ContentPage
    {
        /// <summary>
        /// Set only when an email send reports success, and cleared by ShowAfterEmailAlert, so the
        /// prompt appears once per successful send.
        /// </summary>
        bool isAfterEmail;

        public HomeCTAView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            // Any appearance while the flag is set shows the prompt, not just a return from the
            // mail screen.
            if (isAfterEmail)
            {
                ShowAfterEmailAlert();
            }
        }

        async void CallButton_Click(object sender, EventArgs args)
        {
            try
            {
                // The comparison is exact and case-sensitive, so only the stored value "Other" is
                // blocked and every other value goes on to dial.
                if (PersistanceManager.GetCountryName() == "Other")
                {
                    DisplayNotAvailablePopUp();
                }
                else
                {
                    // Hands a tel: URI built from the stored default phone to the platform.
                    Device.OpenUri(new Uri("tel:" + PersistanceManager.GetDefaultPhone()));

						// Logging and the follow-up prompt start one second after the dial
						// request.
						await Task.Delay(1000);

					var analyticsService = DependencyService.Get<IFirebaseAnalytics>();
                    // Phone joins prefix and number with no separator, so prefix "+44" and number
                    // "2071234567" give "+442071234567".
                    var parameters = new Dictionary<string, string>
                    {
                        { "Country", PersistanceManager.GetCountryDisplayName() },
                        { "Language", PersistanceManager.GetLanguageName() },
                        { "User", PersistanceManager.GetUser() },
                        { "Phone", PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber() }
                    };
                    analyticsService.LogEvent("CallButtonPressed", parameters);

                    // A true result means the user chose "Go to Instructions"; Cancel does nothing
                    // more.
                    if (await DisplayAlert("Next step", "After the Call to TALDAREN has been made, we recommend you to visit the Instructions section to see role specific checklists you can use during the raid to ensure you are taking the right steps.", "Go to Instructions", "Cancel"))
                    {
                        // Nulls are fine here because the handler never reads sender or args.
                        ViewInstructions_Click(null, null);
                    }
                }
            }
            catch { }
        }

        void EmailButton_Click(object sender, EventArgs args)
        {
            try
            {
                if (PersistanceManager.GetCountryName() == "Other")
                {
                    DisplayNotAvailablePopUp();
                }
                else
                {
                    Models.Email.EmailGenerator generator = new EmailGenerator();
                    // On a false result no flag is set and no event is logged; the generator's own
                    // message is shown instead.
                    if (generator.SendDawnRaidEmail())
                    {
                        isAfterEmail = true;

                        var analyticsService = DependencyService.Get<IFirebaseAnalytics>();
                        var parameters = new Dictionary<string, string>
                        {
                            { "Country", PersistanceManager.GetCountryDisplayName() },
                            { "Language", PersistanceManager.GetLanguageName() },
                            { "User", PersistanceManager.GetUser() }
                        };
                        analyticsService.LogEvent("EmailButtonPressed", parameters);
                    }
                    else
                    {
                        this.DisplayAlert("Error", generator.CanNotSendEmailMessage, "OK");
                    }
                }
            }
            catch { }
        }

        void ViewInstructions_Click(object sender, EventArgs args)
        {
            // Walks up two parents and casts. If the page is not exactly two levels below a
            // TabbedMainView, the cast throws, and no catch surrounds it.
            var tabbedPage = (RalroRex.Views.Tabbed.TabbedMainView)this.Parent.Parent;
            // The index is zero-based, so 1 selects the second tab.
            tabbedPage.GoToPage(1);
        }

        void LiabilityDisclaimer_Click(object sender, EventArgs args)
        {
            this.DisplayAlert("Disclaimer", "If you push the emergency button we will support you during a dawn raid or similar emergency situation. Due to the extremely urgent nature of the support required, TALDAREN will not be able to carry out a conflict check immediately. However, we are required to carry out a conflict check before we can accept instructions that go beyond immediate dawn raid/emergency support. The use of this dawn raid app and any related urgent support provided by TALDAREN cannot be taken to imply that any such conflict check has been undertaken. A conflict check will be carried out as soon as possible after the immediate dawn raid/emergency support.\n\nThis dawn raid app is intended only to give guidance in the event of a dawn raid. The instructions and guidelines provided in this dawn raid app are not necessarily comprehensive and do not purport to give professional advice. If you would like further information, please contact the TALDAREN lawyers mentioned in the list of lawyers.", "OK");
        }

        void DisplayNotAvailablePopUp()
        {
            this.DisplayAlert("Attention", "This action is not available for the 'Other' country.", "OK");
        }

        async void ShowAfterEmailAlert()
        {
            // The flag is cleared before awaiting the alert, so another OnAppearing while the
            // alert is open sees false and does not stack a second prompt.
            isAfterEmail = false;
            if (await DisplayAlert("Next Step", "After the email to TALDAREN has been sent, we recommend you to visit the Instructions section to see role specific checklists you can use during the raid to ensure you are taking the right steps.", "Go to Instructions", "Cancel"))
            {
                ViewInstructions_Click(null, null);
            }
        }
    }
}
