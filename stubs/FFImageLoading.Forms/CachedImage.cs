// Stand-in for the Xamarin.FFImageLoading.Forms package (not served here): the image view with a
// cache setting. Nothing is cached here, so there is never a stale entry to drop.
using System.Threading.Tasks;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    /// <summary>
    /// Where a loaded image is kept.
    /// </summary>
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// A view showing <see cref="Source"/>.
    /// </summary>
    public class CachedImage : View
    {
        public ImageSource Source { get; set; }

        public Aspect Aspect { get; set; } = Aspect.AspectFit;

        /// <summary>
        /// Where the loaded image is kept; null keeps it everywhere.
        /// </summary>
        public CacheType? CacheType { get; set; }

        /// <summary>
        /// Drops the cached image loaded from <paramref name="key"/>. No image is cached by this
        /// stand-in, so there is nothing to drop.
        /// </summary>
        public static Task InvalidateCache(string key, CacheType cacheType, bool removeImageFromMemoryCache = false)
        {
            return Task.CompletedTask;
        }
    }
}
