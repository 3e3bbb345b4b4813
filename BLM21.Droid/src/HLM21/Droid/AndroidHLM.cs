/*
 * Implements IHLM on Android in two parts. The first is platform actions: the image picker, status
 * bar colour, store links, free storage, the download folder and analytics events. The second is
 * Firestore access for user lookups, community rosters, name packs and credits. The Firestore
 * methods share only the FirestoreId constant, and each call builds its own FirestoreDb. Many
 * actions go through CrossCurrentActivity's current activity. Pending rosters are listed from
 * "pendingroster" and published into "roster". Download counts are read through GetRosters(false)
 * before UpdateDownloadCount writes the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.OS;
using BLM21.Control;
using Firebase.Analytics;
using Google.Cloud.Firestore;
using Java.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using System.IO;
using Google.Cloud.Firestore.V1;
using SkiaSharp;
using LegacyCore.Model;
using Plugin.InAppBilling;

namespace HLM21.Droid
{
    public class AndroidHLM : IHLM
    {
        /// <summary>
        /// Project id passed to every FirestoreDb.Create call in this class.
        /// </summary>
        readonly string FirestoreId = "your-firestore-project-id";

        public void LoadImage(int id)
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            // Nothing is returned here. The chosen image comes back to the activity's result
            // callback with id as the request code.
            CrossCurrentActivity.Current.Activity.StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), id);
        }

        public SKTypeface GetJerseyTypeFace()
        {
            SKTypeface myTypeface;
            using (var assets = CrossCurrentActivity.Current.Activity.Assets.Open("jersey.ttf"))
            {
                // Copies the font asset into a MemoryStream and rewinds it to 0, so SKTypeface
                // reads the font from its first byte.
                MemoryStream stream = new MemoryStream();
                assets.CopyTo(stream);
                stream.Flush();
                stream.Position = 0;

                myTypeface = SKTypeface.FromStream(stream);
            }
            return myTypeface;
        }

        public void SetStatusBarColor(Xamarin.Forms.Color c)
        {
            // Window.SetStatusBarColor exists from API 21. Older devices, or a missing activity,
            // leave the status bar unchanged.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21 && CrossCurrentActivity.Current.Activity != null)
            {
                CrossCurrentActivity.Current.Activity.Window.SetStatusBarColor(c.ToAndroid());
            }
        }

        public void RateUs()
        {
            try
            {
                ContextWrapper cw = new ContextWrapper(CrossCurrentActivity.Current.Activity);
                cw.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("market://details?id=com.example.gameapp")));
            }
            catch (Exception e)
            {
                Controller.Notification("Can't open the Google Play Store", BLM21.Enumerable.NotificationType.Fail);
            }
        }

        public void SetActiveButton(string name)
        {
        }

        public void SetActiveDate(string name)
        {
        }

        public void GetFromDatabase(string collection)
        {
        }

        public void SetActiveTeam(string name)
        {
        }

        public void SetActivePage(string name)
        {
        }

        public void SetInformation(string name)
        {
        }

        public void SetHistory(string name)
        {
        }

        public void SetTouchedButton(string name)
        {
        }

        public void StoreIAP()
        {
        }

        public long GetStorageSpace()
        {
            Java.IO.File path = Android.OS.Environment.DataDirectory;
            // Free space on the data partition equals available blocks times block size. For
            // example, 1,000,000 blocks of 4096 bytes gives 4,096,000,000, which needs a long.
            StatFs statFs = new StatFs(path.Path);
            long blockSize = statFs.BlockSizeLong;
            long availableBlocks = statFs.AvailableBlocksLong;
            return availableBlocks * blockSize;
        }

        public void ObserveForGameController()
        {
        }

        public void OpenApp(string appId)
        {
            try
            {
                ContextWrapper cw = new ContextWrapper(CrossCurrentActivity.Current.Activity);
                // appId is appended as given to form the store listing link. Failure to open it is
                // reported the same way as in RateUs.
                cw.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appId)));
            }
            catch (Exception e)
            {
                Controller.Notification("Can't open the Google Play Store", BLM21.Enumerable.NotificationType.Fail);
            }
        }

        public void FirestoreUpload(object doc, string collection)
        {
            FirestoreDb db = FirestoreDb.Create(FirestoreId);
            // Wait blocks the calling thread until Firestore adds the document under a generated
            // id.
            db.Collection(collection).AddAsync(doc).Wait();
        }

        public async Task<bool> CheckIfUserExists(string email, string username)
        {
            bool exists = false;

            FirestoreDb db = FirestoreDb.Create(FirestoreId);
            // The email is lowercased before matching, so only lowercase stored emails can match.
            // The username query is case-sensitive and runs only when no email matched. The result
            // is true if either query finds a document.
            Query query = db.Collection("users").WhereEqualTo("email", email.ToLower());
            QuerySnapshot querySnapshot = await query.GetSnapshotAsync();
            if (querySnapshot.Documents.Count > 0)
            {
                exists = true;
            }

            if (!exists)
            {
                query = db.Collection("users").WhereEqualTo("username", username);
                querySnapshot = await query.GetSnapshotAsync();
                if (querySnapshot.Documents.Count > 0)
                {
                    exists = true;
                }
            }

            return exists;
        }

        public async Task<string> GetUsername(string email)
        {
            string username = "";
            FirestoreDb db = FirestoreDb.Create(FirestoreId);
            Query query = db.Collection("users").WhereEqualTo("email", email.ToLower());
            QuerySnapshot querySnapshot = await query.GetSnapshotAsync();
            if (querySnapshot.Documents.Count > 0)
            {
                // Uses the first matching document. The result stays "" when no user has this
                // email.
                username = querySnapshot.Documents[0].GetValue<object>("username").ToString();
            }
            return username;
        }

        public async Task UpdateDownloadCount(string collection, string documentId)
        {
            // The current count comes from the published list in "roster", but the write below
            // goes to the collection argument.
            var rosters = await GetRosters(false);
            // Returns without writing when no published roster has this id.
            var roster = rosters.FirstOrDefault(x => x["id"] == documentId);
            if (roster == null)
            {
                return;
            }
            // Adds one to the stored count, read back from its string form, so "41" becomes 42.
            int downloads = Convert.ToInt32(roster["download"]) + 1;

            try
            {
                Dictionary<string, object> updates = new Dictionary<string, object>
                {
                    { "download", (downloads) }
                };
                FirestoreDb db = FirestoreDb.Create(FirestoreId);
                // Wait blocks until the update finishes. Any failure is caught, so the caller sees
                // the method complete either way.
                db.Collection(collection).Document(documentId).UpdateAsync(updates).Wait();
            }
            catch (Exception e) { }
        }

        public async Task<List<Dictionary<string, string>>> GetRosters(bool pending)
        {
            List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
            QuerySnapshot snapshot = null;
            try
            {
                FirestoreDb database1 = FirestoreDb.Create(FirestoreId);
                // pending chooses between the "pendingroster" and "roster" collections.
                CollectionReference coll1 = database1.Collection(pending ? "pendingroster" : "roster");
                snapshot = await coll1.GetSnapshotAsync();
            }
            catch(Exception e)
            {
                // Retries the read once with a new client. If this second attempt also fails, the
                // exception goes to the caller.
                FirestoreDb database2 = FirestoreDb.Create(FirestoreId);
                CollectionReference coll2 = database2.Collection(pending ? "pendingroster" : "roster");
                snapshot = await coll2.GetSnapshotAsync();
            }


            try
            {
                // Pending entries carry email, type and storageId. storageId is taken from the
                // document's "id" field, while "id" holds the Firestore document id.
                if (pending)
                {
                    foreach (DocumentSnapshot document in snapshot.Documents)
                    {
                        Dictionary<string, string> r = new Dictionary<string, string>();
                        r.Add("author", document.GetValue<string>("author").ToString());
                        r.Add("name", document.GetValue<string>("name").ToString());
                        r.Add("description", document.GetValue<string>("description").ToString());
                        r.Add("email", document.GetValue<string>("email").ToString());
                        r.Add("storageId", document.GetValue<string>("id").ToString());
                        r.Add("type", document.GetValue<string>("type").ToString());
                        r.Add("date", document.GetValue<string>("date").ToString());
                        r.Add("id", document.Id);
                        items.Add(r);
                    }
                    return items;
                }

                // Published entries carry url, download and size instead of email, type and
                // storageId. A missing or mistyped field throws, and the method then returns only
                // the entries mapped before it.
                foreach (DocumentSnapshot document in snapshot.Documents)
                {
                    Dictionary<string, string> r = new Dictionary<string, string>();
                    r.Add("author", document.GetValue<string>("author").ToString());
                    r.Add("url", document.GetValue<string>("url").ToString());
                    r.Add("name", document.GetValue<string>("name").ToString());
                    r.Add("description", document.GetValue<string>("description").ToString());
                    r.Add("download", document.GetValue<int>("download").ToString());
                    // Numbers are turned into strings with the current culture, so the decimal
                    // separator in size can vary by device.
                    r.Add("size", document.GetValue<double>("size").ToString());
                    r.Add("date", document.GetValue<string>("date").ToString());
                    r.Add("id", document.Id);
                    items.Add(r);
                }

            }
            catch (Exception e)
            {
                // The message is logged through the IHLM service resolved from DependencyService
                // rather than this instance.
                DependencyService.Get<IHLM>().LogException("COMMUNITY ROSTERS GetRosters: " + e.Message + " STK: " + e.StackTrace);
            }

            return items;
        }

        public async Task<List<string>> GetCredits()
        {
            List<string> credits = new List<string>();

            try
            {
                FirestoreDb database = FirestoreDb.Create(FirestoreId);
                CollectionReference coll = database.Collection("patreon");
                QuerySnapshot snapshot = await coll.GetSnapshotAsync();
                foreach (DocumentSnapshot document in snapshot.Documents)
                {
                    // Collects the name field of each document. A failure returns the names
                    // gathered so far, which may be none.
                    credits.Add(document.GetValue<string>("name").ToString());
                }

            }
            catch (Exception e)
            {
            }

            return credits;
        }

        public async Task DeletePendingRoster(string id)
        {
            FirestoreDb database = FirestoreDb.Create(FirestoreId);
            CollectionReference coll = database.Collection("pendingroster");
            // Matches on the document's "id" field, not its Firestore document id. Only the first
            // match is deleted, and nothing happens when none matches.
            QuerySnapshot snapshot = await coll.GetSnapshotAsync();
            foreach (DocumentSnapshot document in snapshot.Documents.ToList())
            {
                if (document.GetValue<string>("id").ToString() == id)
                {
                    await document.Reference.DeleteAsync();
                    break;
                }
            }
        }

        public async Task UploadPendingRoster(LegacyRosterItem roster)
        {
            FirestoreDb database = FirestoreDb.Create(FirestoreId);
            CollectionReference coll = database.Collection("roster");

            // A newly published roster starts with 0 downloads. Its url is the roster's FilePath,
            // and its date is local day/month/year without zero padding, such as "5/3/" followed
            // by the year.
            Dictionary<string, object> updates = new Dictionary<string, object>
            {
                { "author", roster.Author },
                { "description", roster.Description },
                { "download", 0 },
                { "name", roster.Name },
                { "size", roster.Size },
                { "date", DateTime.Now.Date.Day.ToString() + "/" + DateTime.Now.Date.Month.ToString() + "/" + DateTime.Now.Date.Year.ToString() },
                { "url", roster.FilePath }
            };

            // AddAsync creates a new document with a generated id in "roster".
            await coll.AddAsync(updates);
        }

        public async Task<List<Dictionary<string, string>>> GetNamepacks()
        {
            List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
            FirestoreDb db = FirestoreDb.Create(FirestoreId);
            CollectionReference coll = db.Collection("namepack");
            QuerySnapshot snapshot = await coll.GetSnapshotAsync();
            // Uses the same mapping as published rosters, minus date. Nothing is caught here, so
            // any Firestore or field error goes to the caller.
            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                Dictionary<string, string> r = new Dictionary<string, string>();
                r.Add("author", document.GetValue<string>("author").ToString());
                r.Add("url", document.GetValue<string>("url").ToString());
                r.Add("name", document.GetValue<string>("name").ToString());
                r.Add("description", document.GetValue<string>("description").ToString());
                r.Add("download", document.GetValue<int>("download").ToString());
                r.Add("size", document.GetValue<double>("size").ToString());
                r.Add("id", document.Id);
                items.Add(r);
            };

            return items;
        }

        public int GetBottomMargin()
        {
            return 0;
        }

        public string GetDownloadFolderPath()
        {
            // From API 23, storage access needs runtime permission. If either permission is
            // missing, both are requested with request code 1 and "" is returned at once, so the
            // caller must ask again after the user answers.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                bool result = CrossCurrentActivity.Current.Activity.PackageManager.CheckPermission(Android.Manifest.Permission.ReadExternalStorage, CrossCurrentActivity.Current.Activity.PackageName) == Android.Content.PM.Permission.Granted;
                bool result2 = CrossCurrentActivity.Current.Activity.PackageManager.CheckPermission(Android.Manifest.Permission.WriteExternalStorage, CrossCurrentActivity.Current.Activity.PackageName) == Android.Content.PM.Permission.Granted;

                if (!result || !result2)
                {
                    string[] permissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
                    CrossCurrentActivity.Current.Activity.RequestPermissions(permissions, 1);
                    return "";
                }
                return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            }
            // Below API 23, permissions are granted at install, so the public Downloads path is
            // returned without a check.
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }

        public void LogException(string message)
        {
        }

        public async Task UploadPurchase(string adCampaing, InAppBillingPurchase purchase, string metadata)
        {
        }

        public void LogEvent(string eventId)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.Activity);
            // Logs just the event name, with no parameter bundle.
            firebaseAnalytics.LogEvent(eventId, null);
        }

    }
}
