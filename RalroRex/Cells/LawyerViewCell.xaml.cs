/*
 * A list cell for one lawyer, with three handlers. One dials the number in the phone label and one
 * sends a contact email to the address in the email label; both then log an analytics event built
 * from stored user settings plus the lawyer's name. The third calls the app database to select or
 * unselect the bound lawyer as a contact, then broadcasts "UpdateList".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using RalroRex.Models.Email;
using RalroRex.LocalStorage;
using RalroRex.Utils.Interfaces;

namespace RalroRex.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LawyerViewCell : ViewCell
    {
        public LawyerViewCell()
        {
            // Builds the XAML-defined labels (TelfLabel, EmailLabel, LawyerName) that every
            // handler reads, so it must run before any of them.
            InitializeComponent();
        }

        void CallToLawyer(object sender, System.EventArgs args)
        {
            string number = TelfLabel.Text;
            // The URI is "tel:" joined directly to the label text, with no formatting or check
            // applied.
            Device.OpenUri(new System.Uri("tel:" + number));

            // Log selected lawyer to Firebase
            IFirebaseAnalytics _firebaseAnalytics = DependencyService.Get<IFirebaseAnalytics>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("Country", PersistanceManager.GetCountryDisplayName());
            parameters.Add("Language", PersistanceManager.GetLanguageName());
            parameters.Add("User", PersistanceManager.GetUser());
            // Prefix and number are concatenated with no separator.
            parameters.Add("Phone", PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber());
            parameters.Add("LawyerName", LawyerName.Text);
            parameters.Add("LawyerPhone", number);
            _firebaseAnalytics.LogEvent("CallLawyer", parameters);
        }

        void EmailToLawyer(object sender, System.EventArgs args)
        {
            // The lawyer's e-mail address, read from the bound label.
            string emailAddress = EmailLabel.Text;

            EmailGenerator emailGenerator = new EmailGenerator();
            emailGenerator.SendContactEmail(emailAddress);

            // Log selected lawyer to Firebase
            IFirebaseAnalytics _firebaseAnalytics = DependencyService.Get<IFirebaseAnalytics>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("Country", PersistanceManager.GetCountryDisplayName());
            parameters.Add("Language", PersistanceManager.GetLanguageName());
            parameters.Add("User", PersistanceManager.GetUser());
            parameters.Add("Phone", PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber());
            parameters.Add("LawyerName", LawyerName.Text);
            parameters.Add("LawyerPhone", emailAddress);
            _firebaseAnalytics.LogEvent("EmailLawyer", parameters);
        }


        async void SelectAsContactLawyer_Click(object sender, System.EventArgs args)
        {
            // An InvalidCastException is thrown if BindingContext is not a LawyerModel; a null
            // context passes the cast but throws on the next line.
            var lawyerViewModel = (Models.Lawyers.LawyerModel)BindingContext;
            var lawyerModel = lawyerViewModel.Lawyer;
            // The current IsEmegencyContact value picks the call: true calls
            // UnselectLawyerAsContact, false calls SelectLawyerAsContact.
            if (lawyerModel.IsEmegencyContact)
            {
                await App.Database.UnselectLawyerAsContact(lawyerModel);
            }
            else
            {
                await App.Database.SelectLawyerAsContact(lawyerModel);
            }
            // Sent only after the awaited database call finishes, so subscribers refresh from
            // stored data.
            MessagingCenter.Send(this, "UpdateList");
        }

    }
}
