// Stand-in for Xamarin.FFImageLoading(.Forms): CachedImage, and an image service that downloads URLs into an in-memory cache.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        internal static readonly HttpClient Http = new HttpClient();
        internal readonly ConcurrentDictionary<string, (byte[] Data, DateTime Expires)> Cache = new ConcurrentDictionary<string, (byte[], DateTime)>();

        public TaskParameter LoadUrl(string url, TimeSpan cacheDuration) => new TaskParameter(this, url, cacheDuration);
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        readonly ImageService service;
        readonly string url;
        readonly TimeSpan duration;

        internal TaskParameter(ImageService service, string url, TimeSpan duration)
        {
            this.service = service;
            this.url = url;
            this.duration = duration;
        }

        public async Task PreloadAsync()
        {
            if (service.Cache.TryGetValue(url, out var entry) && entry.Expires > DateTime.UtcNow)
                return;
            var data = await ImageService.Http.GetByteArrayAsync(url);
            service.Cache[url] = (data, DateTime.UtcNow + duration);
        }
    }
}
