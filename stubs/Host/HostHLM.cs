// Stand-in for the phone's platform services of the game (Android's AndroidHLM): logging to the
// console, files under the app's data folder (env BLM21_DATA), the community rosters, users and
// credits in the local cloud folder (env BLM21_CLOUD); store links are only logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BLM21.Control;
using LegacyCore.Model;
using Plugin.InAppBilling;
using SkiaSharp;
using Xamarin.Forms;

namespace BLM21.Host
{
    public class HostHLM : IHLM
    {
        readonly List<string> exceptions = new List<string>();
        readonly List<string> events = new List<string>();

        #region What the app told the platform

        public string ActivePage { get; private set; }
        public string ActiveButton { get; private set; }
        public string ActiveDate { get; private set; }
        public string ActiveTeam { get; private set; }
        public string Information { get; private set; }
        public string TouchedButton { get; private set; }
        public string History { get; private set; }
        public Color StatusBarColor { get; private set; }

        /// <summary>
        /// The exception messages the app logged, in order.
        /// </summary>
        public IReadOnlyList<string> Exceptions => exceptions;

        /// <summary>
        /// The events the app logged, in order.
        /// </summary>
        public IReadOnlyList<string> Events => events;

        #endregion

        #region Screen and logging

        public int GetBottomMargin()
        {
            return 0;
        }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }

        public SKTypeface GetJerseyTypeFace()
        {
            return SKTypeface.Default;
        }

        public void SetActivePage(string name) { ActivePage = name; }
        public void SetActiveButton(string name) { ActiveButton = name; }
        public void SetActiveDate(string name) { ActiveDate = name; }
        public void SetActiveTeam(string name) { ActiveTeam = name; }
        public void SetInformation(string name) { Information = name; }
        public void SetTouchedButton(string name) { TouchedButton = name; }
        public void SetHistory(string name) { History = name; }

        public void LogException(string message)
        {
            exceptions.Add(message);
            Console.WriteLine("[exception] " + message);
        }

        public void LogEvent(string eventId)
        {
            events.Add(eventId);
            Console.WriteLine("[event] " + eventId);
        }

        /// <summary>
        /// No game controller is attached to this machine.
        /// </summary>
        public void ObserveForGameController()
        {
            Console.WriteLine("[controller] observing for a game controller");
        }

        #endregion

        #region Store

        public void RateUs()
        {
            Console.WriteLine("[store] rate us");
        }

        public void StoreIAP()
        {
            Console.WriteLine("[store] in-app purchase page");
        }

        public void OpenApp(string appId)
        {
            Console.WriteLine("[store] open app " + appId);
        }

        public Task UploadPurchase(string adCampaing, InAppBillingPurchase purchase, string metadata)
        {
            Console.WriteLine("[store] purchase " + purchase?.ProductId + " from " + adCampaing + " " + metadata);
            return Task.CompletedTask;
        }

        #endregion

        #region Files

        /// <summary>
        /// The image picker: gives the file named by env BLM21_PICK_FILE to the app's picker
        /// callback; without it (or when that file is missing) nothing is picked.
        /// </summary>
        public void LoadImage(int id)
        {
            var path = Environment.GetEnvironmentVariable("BLM21_PICK_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Console.WriteLine("[picker] nothing picked (" + id + ")");
                return;
            }
            // As the phone's picker result handler does: the picked image becomes the active
            // roster's pending image (1000: a logo, 2000: a face), which the editors save.
            var roster = LegacyCore.Model.SportLeague.Instance.ActiveRoster;
            var pending = (id == 1000 ? roster.GetLogos() : roster.GetFaces()) + "pending.png";
            File.Copy(path, pending, true);
            Controller.OnImagePickerResult?.Invoke(pending);
        }

        /// <summary>
        /// The free bytes of the drive that holds the app's data folder.
        /// </summary>
        public long GetStorageSpace()
        {
            return new DriveInfo(StandIns.DataFolder.Path).AvailableFreeSpace;
        }

        /// <summary>
        /// The Download folder in the app's data folder, created if missing.
        /// </summary>
        public string GetDownloadFolderPath()
        {
            var path = Path.Combine(StandIns.DataFolder.Path, "Download");
            Directory.CreateDirectory(path);
            return path;
        }

        #endregion

        #region Cloud database

        /// <summary>
        /// The order of the fields of a pending upload that the app sends as a tuple (as it does
        /// on Android; iOS sends them named).
        /// </summary>
        static readonly string[] pendingRosterFields = { "author", "email", "description", "name", "type", "date", "id" };

        public void FirestoreUpload(object doc, string collection)
        {
            if (collection == "pendingroster" && doc is System.Runtime.CompilerServices.ITuple tuple && tuple.Length == pendingRosterFields.Length)
            {
                doc = System.Linq.Enumerable.Range(0, tuple.Length).ToDictionary(i => pendingRosterFields[i], i => tuple[i]);
            }
            CloudDatabase.Add(collection, doc);
        }

        /// <summary>
        /// The usernames the service's user directory holds besides the accounts made here: the
        /// developer's.
        /// </summary>
        static readonly string[] serviceUsernames = { "BBLM21" };

        /// <summary>
        /// True if a user has the lowercased email, or else the exact username.
        /// </summary>
        public Task<bool> CheckIfUserExists(string email, string username)
        {
            var users = CloudDatabase.Documents("users").Select(d => d.Value).ToList();
            bool exists = users.Any(u => Field(u, "email") == email.ToLower())
                || users.Any(u => Field(u, "username") == username) || serviceUsernames.Contains(username);
            return Task.FromResult(exists);
        }

        /// <summary>
        /// The username of the first user with the lowercased email, or "".
        /// </summary>
        public Task<string> GetUsername(string email)
        {
            var user = CloudDatabase.Documents("users").Select(d => d.Value).FirstOrDefault(u => Field(u, "email") == email.ToLower());
            return Task.FromResult(user == null ? "" : user.Text("username"));
        }

        /// <summary>
        /// The published rosters (author, url, name, description, download, size, date, id), or
        /// with <paramref name="pending"/> the uploads waiting for review (author, name,
        /// description, email, storageId, type, date, id). A document with a missing field is
        /// logged and the ones read so far are given.
        /// </summary>
        public Task<List<Dictionary<string, string>>> GetRosters(bool pending)
        {
            var items = new List<Dictionary<string, string>>();
            try
            {
                foreach (var document in CloudDatabase.Documents(pending ? "pendingroster" : "roster"))
                {
                    var fields = document.Value;
                    if (pending)
                    {
                        items.Add(new Dictionary<string, string>
                        {
                            { "author", fields.Text("author") },
                            { "name", fields.Text("name") },
                            { "description", fields.Text("description") },
                            { "email", fields.Text("email") },
                            { "storageId", fields.Text("id") },
                            { "type", fields.Text("type") },
                            { "date", fields.Text("date") },
                            { "id", document.Key },
                        });
                    }
                    else
                    {
                        items.Add(new Dictionary<string, string>
                        {
                            { "author", fields.Text("author") },
                            { "url", fields.Text("url") },
                            { "name", fields.Text("name") },
                            { "description", fields.Text("description") },
                            { "download", fields.Text("download") },
                            { "size", fields.Text("size") },
                            { "date", fields.Text("date") },
                            { "id", document.Key },
                        });
                    }
                }
            }
            catch (Exception e)
            {
                LogException("COMMUNITY ROSTERS GetRosters: " + e.Message + " STK: " + e.StackTrace);
            }
            return Task.FromResult(items);
        }

        /// <summary>
        /// Raises the download count of a published document by one; a missing document is only
        /// logged.
        /// </summary>
        public Task UpdateDownloadCount(string collection, string documentId)
        {
            var document = CloudDatabase.Documents(collection).FirstOrDefault(d => d.Key == documentId);
            if (document.Value == null)
            {
                LogException("UpdateDownloadCount: no document " + documentId + " in " + collection);
                return Task.CompletedTask;
            }
            int downloads = Convert.ToInt32(document.Value.Text("download")) + 1;
            CloudDatabase.Update(collection, documentId, new Dictionary<string, object> { { "download", downloads } });
            return Task.CompletedTask;
        }

        /// <summary>
        /// The name packs (author, url, name, description, download, size, id).
        /// </summary>
        public Task<List<Dictionary<string, string>>> GetNamepacks()
        {
            var items = CloudDatabase.Documents("namepack").Select(d => new Dictionary<string, string>
            {
                { "author", d.Value.Text("author") },
                { "url", d.Value.Text("url") },
                { "name", d.Value.Text("name") },
                { "description", d.Value.Text("description") },
                { "download", d.Value.Text("download") },
                { "size", d.Value.Text("size") },
                { "id", d.Key },
            }).ToList();
            return Task.FromResult(items);
        }

        /// <summary>
        /// The supporters' names; a document without one is skipped.
        /// </summary>
        public Task<List<string>> GetCredits()
        {
            var credits = CloudDatabase.Documents("patreon").Select(d => Field(d.Value, "name")).Where(n => n != null).ToList();
            return Task.FromResult(credits);
        }

        /// <summary>
        /// Deletes the first pending upload whose "id" field (its storage id) is <paramref name="id"/>.
        /// </summary>
        public Task DeletePendingRoster(string id)
        {
            var document = CloudDatabase.Documents("pendingroster").FirstOrDefault(d => Field(d.Value, "id") == id);
            if (document.Key != null)
                CloudDatabase.Delete("pendingroster", document.Key);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Publishes a roster with no downloads yet: its file (FilePath, a path or file address)
        /// is copied into the cloud folder's roster folder and the published document points at
        /// the copy; the pending entry is not removed here.
        /// </summary>
        public Task UploadPendingRoster(LegacyRosterItem roster)
        {
            string url = roster.FilePath;
            string source = LocalPath(roster.FilePath);
            if (source != null)
            {
                var folder = Path.Combine(CloudDatabase.Folder, "roster", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var copy = Path.Combine(folder, Path.GetFileName(source));
                File.Copy(source, copy);
                url = new Uri(copy).AbsoluteUri;
            }

            var now = DateTime.Now.Date;
            CloudDatabase.Add("roster", new Dictionary<string, object>
            {
                { "author", roster.Author },
                { "description", roster.Description },
                { "download", 0 },
                { "name", roster.Name },
                { "size", roster.Size },
                { "date", now.Day + "/" + now.Month + "/" + now.Year },
                { "url", url },
            });
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// A field as text, or null when the document lacks it.
        /// </summary>
        static string Field(Dictionary<string, System.Text.Json.JsonElement> fields, string name)
        {
            return fields.ContainsKey(name) ? fields.Text(name) : null;
        }

        /// <summary>
        /// The local file a path or file address names, or null when it names none.
        /// </summary>
        static string LocalPath(string pathOrUri)
        {
            if (string.IsNullOrEmpty(pathOrUri))
                return null;
            string path = Uri.TryCreate(pathOrUri, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : pathOrUri;
            return File.Exists(path) ? path : null;
        }
    }
}
