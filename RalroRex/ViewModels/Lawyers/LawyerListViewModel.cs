using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalroRex.Cells;
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Models.Lawyers;
using RalroRex.Services.Sitecore.Login;
using RalroRex.ViewModels.Base;
using Xamarin.Forms;
using SitecoreLawyers = RalroRex.Services.Sitecore.Content.Lawyers;

namespace RalroRex.ViewModels.Lawyers
{
    /// <summary>
    /// The country's lawyers, kept in SQLite: fetched from the CMS only while the cache is empty
    /// (a country change or a log out empties it). Sends "FinishToLoad" once loaded.
    /// </summary>
    public class LawyerListViewModel : MVVMBase
    {
        private List<LawyerGroup> _LawyersContentList;

        public List<LawyerGroup> LawyersContentList
        {
            get { return _LawyersContentList; }
            set
            {
                _LawyersContentList = value;
                OnPropertyChanged("LawyersContentList");
            }
        }

        public string SubTitleText { get; }

        public LawyerListViewModel()
        {
            SubTitleText = "TALDAREN lawyers in " + PersistanceManager.GetCountryDisplayName();

            // A cell sends this after its lawyer was marked or unmarked as the emergency contact.
            MessagingCenter.Subscribe<LawyerViewCell>(this, "UpdateList", async (sender) => await ShowLawyers());

            LoadLawyers();
        }

        private async void LoadLawyers()
        {
            try
            {
                var lawyers = await App.Database.GetLawyerList();
                var contact = await App.Database.GetContactLawyer();

                if (!lawyers.Any() && contact == null && new ConnexionInspector().IsConnectedToInternet())
                {
                    await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());
                    var sitecoreLawyers = await new SitecoreLawyers().GetCountryLawyers(PersistanceManager.GetCountryId(), PersistanceManager.GetLanguageName());

                    await App.Database.UpdateLawyerList(sitecoreLawyers.Select(l => new Lawyer
                    {
                        SitecoreID = l.SitecoreId,
                        DisplayName = l.DisplayName,
                        Role = l.Role,
                        Email = l.Email,
                        Phone = l.Phone,
                        Office = l.Office,
                        ImageUrl = l.ImageUrl
                    }).ToList());
                }

                await ShowLawyers();
            }
            catch
            {
                // The list stays as it was; the tab still reports that it is done.
            }

            MessagingCenter.Send(this, "FinishToLoad");
        }

        /// <summary>
        /// The emergency contact comes first, in a group of its own.
        /// </summary>
        private async Task ShowLawyers()
        {
            var groups = new List<LawyerGroup>();

            var contact = await App.Database.GetContactLawyer();
            if (contact != null)
            {
                groups.Add(new LawyerGroup("Emergency contact", new[] { new LawyerModel(contact) }));
            }

            var lawyers = await App.Database.GetLawyerList();
            groups.Add(new LawyerGroup("Lawyers", lawyers.Select(l => new LawyerModel(l))));

            LawyersContentList = groups;
        }
    }
}
