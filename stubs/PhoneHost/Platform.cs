// Stand-in for the phone platform (the Android head and Xamarin.Forms' renderers): the main loop,
// the platform services Xamarin.Forms asks for, and the platform head's DependencyService
// implementations. Phone.cs drives it; nothing here draws pixels.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalroRex.Utils.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>The UI thread's queue of work, as the SynchronizationContext of the app.</summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public Thread Thread { get; set; } = Thread.CurrentThread;
        public Action<Exception> OnError { get; set; } = e => Console.WriteLine("app error: " + e);

        private int pending;

        /// <summary>The app's async void methods (its handlers and loads) still running.</summary>
        public int Pending => pending;

        public override void OperationStarted() => Interlocked.Increment(ref pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref pending);

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state);
            else { using (var done = new ManualResetEventSlim()) { queue.Add(() => { try { d(state); } finally { done.Set(); } }); done.Wait(); } }
        }

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs the next work item, waiting up to timeoutMs for one; false if none came.</summary>
        public bool RunOne(int timeoutMs)
        {
            if (!queue.TryTake(out var action, timeoutMs)) return false;
            Execute(action);
            return true;
        }

        /// <summary>Runs an action now, as a work item of this loop.</summary>
        public void Execute(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try { action(); }
            catch (Exception e) { OnError(e); }
            finally { SetSynchronizationContext(previous); }
        }
    }

    /// <summary>Finishes every animation at once, on the main loop.</summary>
    public class PhoneTicker : Ticker
    {
        private readonly MainLoop loop;
        private bool running;

        public PhoneTicker(MainLoop loop) { this.loop = loop; }

        protected override void EnableTimer()
        {
            running = true;
            loop.Post(Finish);
        }

        protected override void DisableTimer() => running = false;

        private void Finish()
        {
            SendFinish();
            if (running) loop.Post(Finish);
        }
    }

    public class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    public class PhonePlatformServices : IPlatformServices
    {
        private readonly MainLoop loop;
        private readonly Action<string> log;

        public PhonePlatformServices(MainLoop loop, Action<string> log)
        {
            this.loop = loop;
            this.log = log;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);
        public Ticker CreateTicker() => new PhoneTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>What the phone would open: a call, a mail or a page.</summary>
        public void OpenUriAction(Uri uri) => log("phone opens: " + uri.OriginalString);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => log("app quits");

        /// <summary>A rough size for a view: text at 8 points a character, else a 40 point square.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Entry)?.Text;
            if (text == null) return new SizeRequest(new Size(40, 40));
            var width = Math.Min(text.Length * 8, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            return new SizeRequest(new Size(width, 20 * Math.Ceiling(text.Length * 8 / Math.Max(width, 1))));
        }
    }

    /// <summary>The app's own storage (Xamarin.Forms keeps its image cache there): a folder in the data folder.</summary>
    public class AppStorage : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(FileHelper.DataFolder, "storage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The platform head's files: all in the app's data folder.</summary>
    public class FileHelper : IFileHelper
    {
        public static string DataFolder { get; set; }

        public string GetLocalFilePath(string fileName) => Path.Combine(DataFolder, fileName);
    }

    /// <summary>The status bar's network spinner: it only tells what it is told.</summary>
    public class StatusBarSpinner : IStatusBarSpinner
    {
        public static Action<string> Log { get; set; } = Console.WriteLine;

        public void RunSpinner() => Log("spinner: on");
        public void StopSpinner() => Log("spinner: off");
    }

    /// <summary>The analytics service: it only tells what it is told.</summary>
    public class FirebaseAnalytics : IFirebaseAnalytics
    {
        public static Action<string> Log { get; set; } = Console.WriteLine;

        public void StartAnalytics() => Log("analytics: started");
        public void StopAnalytics() => Log("analytics: stopped");

        public void LogEvent(string eventName, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            var values = new StringBuilder();
            foreach (var parameter in parameters) values.Append(" " + parameter.Key + "=" + parameter.Value);
            Log("analytics: " + eventName + values);
        }
    }
}
