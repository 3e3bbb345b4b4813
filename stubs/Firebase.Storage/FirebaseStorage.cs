// Stand-in for the FirebaseStorage.net package (not served here; its server can't be had): each
// upload is stored as a file under a folder of this machine (env BLM21_CLOUD, default the cloud
// folder in the app's data folder, env BLM21_DATA), at the path the Child(...) chain names.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        /// <summary>
        /// The bucket is the real server's; here every upload goes to the one local folder.
        /// </summary>
        public FirebaseStorage(string storageBucket)
        {
        }

        public FirebaseStorageReference Child(string childRoot)
        {
            return new FirebaseStorageReference(new[] { childRoot });
        }

        /// <summary>
        /// The folder the uploads are stored in.
        /// </summary>
        internal static string Folder
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("BLM21_CLOUD");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(StandIns.DataFolder.Path, "cloud");
                return Path.GetFullPath(path);
            }
        }
    }

    public class FirebaseStorageReference
    {
        private readonly string[] children;

        internal FirebaseStorageReference(string[] children)
        {
            this.children = children;
        }

        public FirebaseStorageReference Child(string name)
        {
            return new FirebaseStorageReference(children.Concat(new[] { name }).ToArray());
        }

        /// <summary>
        /// Stores <paramref name="stream"/> at this reference's path, replacing what was there, and
        /// gives the address of the stored file.
        /// </summary>
        public async Task<string> PutAsync(Stream stream)
        {
            var root = FirebaseStorage.Folder;
            // Each child may itself hold '/'-separated parts, as in the real storage paths.
            var parts = children.SelectMany(c => c.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
            if (parts.Length == 0 || parts.Any(p => p == "." || p == ".." || p.IndexOf('\\') >= 0))
                throw new ArgumentException("Invalid storage path: " + string.Join("/", children));

            var path = Path.Combine(new[] { root }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await stream.CopyToAsync(file);
            }
            return new Uri(path).AbsoluteUri;
        }
    }
}
