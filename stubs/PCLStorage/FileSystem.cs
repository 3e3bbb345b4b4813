// Stand-in for the PCLStorage package (not served here): the app's local storage is a folder of
// this machine (env BLM21_DATA, default a BLM21 folder under the user's local application data);
// files are real files.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DesktopFileSystem();
    }

    public interface IFileSystem
    {
        /// <summary>
        /// The app's own storage folder.
        /// </summary>
        IFolder LocalStorage { get; }

        /// <summary>
        /// The file at <paramref name="path"/>, or null when there is none.
        /// </summary>
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        string Path { get; }
    }

    public interface IFile
    {
        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    internal sealed class DesktopFileSystem : IFileSystem
    {
        public IFolder LocalStorage => new FileSystemFolder(StandIns.DataFolder.Path);

        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            IFile file = File.Exists(path) ? new FileSystemFile(path) : null;
            return Task.FromResult(file);
        }
    }

    internal sealed class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    internal sealed class FileSystemFile : IFile
    {
        private readonly string path;

        public FileSystemFile(string path)
        {
            this.path = path;
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(path))
                throw new FileNotFoundException("File does not exist: " + path, path);
            File.Delete(path);
            return Task.CompletedTask;
        }
    }
}
