/*
 * Builds the app's first screen as a navigation stack rooted at the login selector, and exposes
 * one shared SQLite database that is opened on first use.
 */
using RalroRex.LocalStorage;
using RalroRex.Utils.Interfaces;
using RalroRex.Views.Login;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex
{
  public partial class App : Application
  {
    private static DawnRaidDatabase database;

    public App()
    {
      InitializeComponent();

      // The NavigationPage wrapper lets pages reached from the login selector be pushed with a
      // navigation bar.
      MainPage = new NavigationPage(new LoginSelectorView())
      {
        BarTextColor = Color.FromHex("#13294A")
      };
    }
    
    public static DawnRaidDatabase Database
    {
      get
      {
        // The database is created on the first read, using a path from the platform's IFileHelper;
        // later reads reuse it.
        if (database == null)
        {
          database = new DawnRaidDatabase(
            DependencyService.Get<IFileHelper>().GetLocalFilePath("LawyersSQLite.db3"));
        }

        return database;
      }
    }

    protected override void OnStart()
    {
      // Handle when your app starts
      AppCenter.Start("ios={Your iOS App Secret};" +
                      "android={Your Android App Secret};" +
                      "uwp={Your App Secret}",
        typeof(Analytics), typeof(Crashes));
    }

    protected override void OnSleep()
    {
      // Handle when your app sleeps
    }

    protected override void OnResume()
    {
      // Handle when your app resumes
    }
  }
}
