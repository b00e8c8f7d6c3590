// Stand-in for Plugin.Connectivity: the phone's network state, a flag that is on unless the phone
// host's "offline" command (or a test) turns it off. Only the members the app calls.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
