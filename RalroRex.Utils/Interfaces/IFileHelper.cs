namespace RalroRex.Utils.Interfaces
{
    /// <summary>
    /// Implemented by each platform: the full path of a file in the app's data folder.
    /// </summary>
    public interface IFileHelper
    {
        string GetLocalFilePath(string fileName);
    }
}
