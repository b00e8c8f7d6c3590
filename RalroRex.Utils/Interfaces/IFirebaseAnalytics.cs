using System.Collections.Generic;

namespace RalroRex.Utils.Interfaces
{
    /// <summary>
    /// Implemented by each platform: the analytics events of the app.
    /// </summary>
    public interface IFirebaseAnalytics
    {
        void StartAnalytics();
        void StopAnalytics();
        void LogEvent(string eventName, Dictionary<string, string> parameters);
    }
}
