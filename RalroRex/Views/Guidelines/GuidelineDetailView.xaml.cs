/*
 * Shows guideline content for one authority section and lets the user switch between that
 * section's authorities through a row of tappable titles. The constructor starts LoadAuthorities,
 * which fetches the list online and caches it as JSON in the local database, or reads that cache
 * when offline, then picks the starting authority from the persisted selection. LoadContent fills
 * the title, image and guideline views for one index and persists that authority's id, so the
 * choice carries over to later visits. AuthorityClick maps a tapped label back to its index, and
 * ChangeAuthority fades the underline indicators before swapping content. SelectedAuthority is
 * shared state and must match the selector column whose indicator is visible.
 */
using RalroRex.Cells.Guidelines;
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Guidelines;
using RalroRex.Services.Sitecore.Guidelines.Models;
using RalroRex.Utils.Components;
using RalroRex.Utils.Helpers;
using RalroRex.Utils.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Guidelines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidelineDetailView : ContentPage
    {
        /// <summary>
        /// Index into AuthorityList of the authority on screen; it doubles as the child index in
        /// AuthoritySelector, because one stack per authority is added in list order.
        /// </summary>
        private int SelectedAuthority;
        /// <summary>
        /// Set for the length of the fade animation so that taps arriving during those 100 ms are
        /// ignored instead of starting overlapping switches.
        /// </summary>
        private bool IsAuthorityChanging;

        /// <summary>
        /// Assigned by LoadAuthorities; the tap handlers that read it are only attached after it
        /// has been filled.
        /// </summary>
        private List<AuthorityModel> AuthorityList;

        public GuidelineDetailView(string authoritySectionId, string authoritySectionName)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            SubNavigationTitle.Text = authoritySectionName;
            // LoadAuthorities is async void, so the constructor returns before any data arrives
            // and the spinner stays visible until that method finishes.
            LoadAuthorities(authoritySectionId, authoritySectionName);
        }

        private async void LoadAuthorities(string authoritySectionId, string authoritySectionName)
        {

            ConnexionInspector connexionInspector = new ConnexionInspector();
            if (connexionInspector.IsConnectedToInternet())
            {
                // Online path: the list is fetched for the current country and language, then
                // stored as JSON keyed by section id and language so the offline branch can read
                // it back later.
                AuthorityList = await new Authorities().GetAuthorityList(PersistanceManager.GetCountryId(), PersistanceManager.GetCountryDisplayName(), authoritySectionId, PersistanceManager.GetLanguageName());

                var json = JsonConvert.SerializeObject(AuthorityList);
                await App.Database.UpdateLocalAuthoritiesList(new AuthoritiesLocal
                {
                    ParentSitecoreId = authoritySectionId,
                    Values = json,
                    Language = PersistanceManager.GetLanguageName()
                },
                authoritySectionId, PersistanceManager.GetLanguageName()
                );

                //TRACK
                var myAnalytics = DependencyService.Get<IFirebaseAnalytics>();
                var MyParams = new Dictionary<string, string>
                    {
                        { "Name", authoritySectionName },
                        { "SitecoreID", authoritySectionId },
                        { "Country", PersistanceManager.GetCountryDisplayName() },
                        { "Language", PersistanceManager.GetLanguageName() }

                    };
                myAnalytics.LogEvent("OpenGuideline", MyParams);
            }
            else
            {
                // Offline path reads the copy stored by an earlier online visit to the same
                // section in the same language.
                var localAuthorities = await App.Database.GetLocalAuthoritiesList(authoritySectionId,PersistanceManager.GetLanguageName());
                AuthorityList = JsonConvert.DeserializeObject<List<AuthorityModel>>(localAuthorities.Values);
            }

            // Falls back to the first authority when nothing is persisted or when the persisted id
            // is not in this list, such as an id saved while viewing a different section.
            if (PersistanceManager.GetSelectedAuthority() == string.Empty || PersistanceManager.GetSelectedAuthority() == null)
            {
                SelectedAuthority = 0;
            }
            else
            {
                AuthorityModel selectedAuthority = AuthorityList.Where(x => x.SitecoreId == PersistanceManager.GetSelectedAuthority()).FirstOrDefault();
                if (selectedAuthority == null)
                {
                    SelectedAuthority = 0;
                }
                else
                {
                    SelectedAuthority = AuthorityList.IndexOf(selectedAuthority);
                }
            }

            // With an empty list neither content nor selector is built, but the spinner is still
            // hidden below.
            if (AuthorityList.Any())
            {
                LoadContent(SelectedAuthority);

                for (int i = 0; i < AuthorityList.Count; i++)
                {
                    // Each authority gets a stack holding its title label as child 0 and a 2-unit
                    // underline as child 1; ChangeAuthority depends on that child order.
                    StackLayout stackSelector = new StackLayout
                    {
                        Padding = 10
                    };

                    Label labelSelector = new Label
                    {
                        TextColor = Color.FromHex("#13294A"),
                        FontSize = 18,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = AuthorityList[i].AuthorityTitle
                    };

                    var authorityTap = new TapGestureRecognizer();
                    authorityTap.Tapped += AuthorityClick;
                    authorityTap.NumberOfTapsRequired = 1;
                    labelSelector.GestureRecognizers.Add(authorityTap);

                    BoxView AuthorityIndicator = new BoxView
                    {
                        BackgroundColor = Color.FromHex("#13294A"),
                        HeightRequest = 2,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        Opacity = 0
                    };

                    if (i == SelectedAuthority)
                    {
                        AuthorityIndicator.Opacity = 1;
                    }

                    stackSelector.Children.Add(labelSelector);
                    stackSelector.Children.Add(AuthorityIndicator);

                    // Placed in column i of row 0, so the selector's child order matches the list
                    // indices.
                    AuthoritySelector.Children.Add(stackSelector, i, 0);
                }
            }

            SpinnerLoader.IsRunning = false;
            SpinnerLoader.IsVisible = false;
            LoadedContent.IsVisible = true;
        }

        private void AuthorityClick(object sender, EventArgs e)
        {
            // The sender is the label because the recognizer is attached to it; the authority is
            // looked up by title, so when two authorities share a title the first one is chosen.
            var text = ((Label)sender).Text;

            AuthorityModel authorityModel = AuthorityList.Where(x => x.AuthorityTitle == text).FirstOrDefault();
            if (authorityModel != null)
            {
                int newIndex = AuthorityList.IndexOf(authorityModel);
                // Tapping the authority already shown does nothing.
                if (newIndex != SelectedAuthority)
                {
                    ChangeAuthority(newIndex);
                }
            }

        }

        private async void ChangeAuthority(int newIndex)
        {
            if (!IsAuthorityChanging)
            {
                IsAuthorityChanging = true;

                // Indicators are found by position: the child index equals the authority index,
                // and child 1 of each stack is the underline.
                BoxView oldAuthorityIndicator = (BoxView)((StackLayout)AuthoritySelector.Children.ElementAt(SelectedAuthority)).Children.ElementAt(1);
                BoxView newAuthorityIndicator = (BoxView)((StackLayout)AuthoritySelector.Children.ElementAt(newIndex)).Children.ElementAt(1);


                // Both fades run at the same time for 100 ms, and the content is swapped only
                // after they finish.
                await Task.WhenAll(oldAuthorityIndicator.FadeTo(0, 100, null), newAuthorityIndicator.FadeTo(1, 100, null));

                LoadContent(newIndex);
                // Updated only after the animation, because the lookup of the old indicator above
                // needs the previous index.
                SelectedAuthority = newIndex;
                IsAuthorityChanging = false;

            }
        }

        private void LoadContent(int authorityIndex)
        {
            AuthorityTitle.Text = AuthorityList[authorityIndex].AuthorityTitle;

            // A non-empty image URL becomes a remote image cached for 100 days; otherwise a
            // bundled gradient image is shown.
            if (AuthorityList[authorityIndex].AuthorityImage != null && AuthorityList[authorityIndex].AuthorityImage != string.Empty)
            {
                AuthorityImage.Source = new UriImageSource
                {
                    Uri = new Uri(AuthorityList[authorityIndex].AuthorityImage),
                    CachingEnabled = true,
                    CacheValidity = new TimeSpan(100, 0, 0, 0)
                };
            }
            else
            {
                AuthorityImage.Source = "gradientBlue.png";
            }

            // Removes the previous authority's views before the new ones are built.
            ContentContainer.Children.Clear();
            foreach (GuidelineModel item in AuthorityList[authorityIndex].Guidelines)
            {
                // Accordion items become expandable title and body boxes, Information items become
                // notice cells and SimpleText items become HTML labels; any other kind is skipped.
                switch (item.KindOfGuideline)
                {
                    case "Accordion":

                        ExpandableLabelBox expandableText = new ExpandableLabelBox
                        {
                            Title = item.Title,
                            ContentText = item.Body
                        };
                        ContentContainer.Children.Add(expandableText);

                        break;
                    case "Information":

                        ImportantNoticeCell importantNotice = new ImportantNoticeCell(item.Body);
                        ContentContainer.Children.Add(importantNotice);

                        break;
                    case "SimpleText":

                        HtmlLabel simpleText = new HtmlLabel
                        {
                            FontSize = 16,
                            TextColor = Color.FromHex("#766A62"),
                            Margin = new Thickness(25, 12),
                            Text = item.Body
                        };

                        ContentContainer.Children.Add(simpleText);

                        break;
                }
            }

            // Because this runs on the first load and on every switch, the last authority viewed
            // is the one restored the next time the page opens.
            PersistanceManager.SetSelectedAuthority(AuthorityList[authorityIndex].SitecoreId);
        }

        private void NavigationBar_Click(object sender, EventArgs e)
        {
            // The back control on the custom sub-navigation bar pops this page, since the system
            // navigation bar is hidden in the constructor.
            Navigation.PopAsync();
        }
    }
}
