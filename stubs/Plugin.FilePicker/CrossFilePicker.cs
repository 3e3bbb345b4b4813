// Stand-in for the Xamarin.Plugin.FilePicker package (not served here): the file picked is the one
// named by env BLM21_PICK_FILE; without it (or when that file is missing) nothing is picked.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerImplementation Current { get; } = new FilePickerImplementation();
    }

    public sealed class FilePickerImplementation
    {
        internal FilePickerImplementation()
        {
        }

        /// <summary>
        /// The picked file, or null when none was picked.
        /// </summary>
        public Task<FileData> PickFile()
        {
            var path = Environment.GetEnvironmentVariable("BLM21_PICK_FILE");
            var file = !string.IsNullOrEmpty(path) && File.Exists(path) ? new FileData(path) : null;
            return Task.FromResult(file);
        }
    }

    public class FileData
    {
        private readonly string path;

        internal FileData(string path)
        {
            this.path = path;
            FileName = Path.GetFileName(path);
            DataArray = File.ReadAllBytes(path);
        }

        public string FileName { get; }

        public byte[] DataArray { get; }

        public Stream GetStream()
        {
            return File.OpenRead(path);
        }
    }
}
