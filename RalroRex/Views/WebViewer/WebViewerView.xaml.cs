/*
 * Loads a URL into a web view and shows the title either in the standard navigation bar or in an
 * in-page sub-navigation bar that replaces it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.WebViewer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewerView : ContentPage
    {
        public WebViewerView(string title, string url, bool displayWebNavigation = false, bool displaySubNavigation = false)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            // InitializeComponent must run before WViewer and the bars are used, because the
            // XAML-built controls are null until it does.
            InitializeComponent();
            this.WViewer.Source = url;
            WebNavigationBar.IsVisible = displayWebNavigation;
            // With the sub-navigation bar, the system bar is hidden, so NavigationBar_Click
            // provides the way back.
            if (displaySubNavigation)
            {
                SubNavigationBar.IsVisible = true;
                SubNavigationTitle.Text = title;
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, true);
                this.Title = title;
            }
        }

        void GoBack_Click(object sender, EventArgs e)
        {
            WViewer.GoBack();
        }

        void GoForward_Click(object sender, EventArgs e)
        {
            WViewer.GoForward();
        }

        void NavigationBar_Click(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the pop finishes.
            Navigation.PopAsync();
        }
    }
}
