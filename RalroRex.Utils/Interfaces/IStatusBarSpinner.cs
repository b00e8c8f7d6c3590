namespace RalroRex.Utils.Interfaces
{
    /// <summary>
    /// Implemented by each platform: the network activity spinner in the status bar.
    /// </summary>
    public interface IStatusBarSpinner
    {
        void RunSpinner();
        void StopSpinner();
    }
}
