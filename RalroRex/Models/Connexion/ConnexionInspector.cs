/*
 * Reports whether the device has a network connection through the Connectivity plugin, and holds
 * the message shown when it doesn't.
 */
using Plugin.Connectivity;

namespace RalroRex.Models.Connexion
{
    public class ConnexionInspector
    {
        public string NoConnectionMessage
        {
            get { return "No internet connection. Please check your connection and try again."; }
        }

        public bool IsConnectedToInternet()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
