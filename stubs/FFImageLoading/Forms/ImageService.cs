// Stand-in for FFImageLoading: an image cache that remembers each absolute URL with how long it
// stays valid, and CachedImage, an Image with the properties the app's XAML sets. Only the members
// the app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>Each URL downloaded so far, with the time its cached copy expires.</summary>
        internal readonly Dictionary<string, DateTime> Cache = new Dictionary<string, DateTime>();

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null)
        {
            return new TaskParameter(this, url, cacheDuration ?? TimeSpan.FromDays(30));
        }
    }

    public class TaskParameter
    {
        private readonly ImageService service;
        private readonly string url;
        private readonly TimeSpan cacheDuration;

        internal TaskParameter(ImageService service, string url, TimeSpan cacheDuration)
        {
            this.service = service;
            this.url = url;
            this.cacheDuration = cacheDuration;
        }

        /// <summary>Puts the image into the cache; fails for an empty or malformed URL.</summary>
        public async Task DownloadOnlyAsync()
        {
            await Task.Yield();
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                throw new ArgumentException("Not an image URL: '" + url + "'");
            }
            service.Cache[url] = DateTime.UtcNow + cacheDuration;
        }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
        public bool FadeAnimationForCachedImages { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public List<ITransformation> Transformations { get; } = new List<ITransformation>();
    }
}
