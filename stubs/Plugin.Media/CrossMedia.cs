// Stand-in for the Xam.Plugin.Media package (not served here): the photo picked is the file named
// by env BLM21_PICK_FILE; without it (or when that file is missing) nothing is picked.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public sealed class MediaImplementation
    {
        internal MediaImplementation()
        {
        }

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The picked photo, or null when none was picked.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable("BLM21_PICK_FILE");
            var file = !string.IsNullOrEmpty(path) && File.Exists(path) ? new MediaFile(path) : null;
            return Task.FromResult(file);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public int MaxWidthHeight { get; set; }

        public PhotoSize PhotoSize { get; set; }
    }

    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public class MediaFile
    {
        private readonly string path;

        internal MediaFile(string path)
        {
            this.path = path;
        }

        public Stream GetStream()
        {
            return File.OpenRead(path);
        }
    }
}
