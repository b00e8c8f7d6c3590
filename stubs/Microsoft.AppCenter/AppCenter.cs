// Plain stand-in for the App Center crash and analytics service: it keeps the enabled flags and
// has no crash to report. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static bool enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Analytics.enabled = enabled;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public static class Crashes
    {
        private static bool enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Crashes.enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            return Task.FromResult(false);
        }

        public static Task<ErrorReport> GetLastSessionCrashReportAsync()
        {
            return Task.FromResult<ErrorReport>(null);
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
