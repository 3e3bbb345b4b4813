/*
 * Caches the community roster list in a local file for 24 hours and refreshes it from the platform
 * service once that window has passed. Load first reads the cached file. If the expiry has passed
 * and the device is online, it fetches records through IHLM.GetRosters, turns each string
 * dictionary into a LegacyRosterItem and writes the result back with Save. Failures from the cache
 * read, single entries and the fetch build one error code and message, which is logged once at the
 * end.
 */
using LegacyCore.Model;
using System;
using System.IO;
using PCLStorage;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;
using BLM21.Notifications;
using Rg.Plugins.Popup.Services;
using BLM21.Enumerable;
using Xamarin.Forms;
using System.Globalization;

namespace BLM21.Control
{
    [Serializable]
    public class RosterStorage
    {
        /// <summary>
        /// Built once, when the type initializes, from the league's roster file suffix.
        /// </summary>
        public static string FILENAME = "communityrosters." + SportLeague.Instance.ROSTER_FILE_NAME;

        public DateTime ExpirationDate { get; set; }
        public List<LegacyRosterItem> Rosters { get; set; }

        public RosterStorage()
        {
            Rosters = new List<LegacyRosterItem>();
        }

        public void Save()
        {
            // Each save restarts the 24-hour window that Load checks.
            ExpirationDate = DateTime.Now.AddHours(24);

            using (Stream stream = File.Open(FileSystem.Current.LocalStorage.Path + "/" + FILENAME, FileMode.Create))
            {
                DataContractSerializer bin = new DataContractSerializer(typeof(RosterStorage));
                bin.WriteObject(stream, this);
            }
        }

        public async Task Load()
        {
            string errorCode = "";
            string errorMessage = "";

            try
            {
                // With no file, a fresh instance keeps ExpirationDate at its default minimum
                // value, so the refresh below runs.
                if (File.Exists(FileSystem.Current.LocalStorage.Path + "/" + FILENAME))
                {
                    using (Stream stream = File.Open(FileSystem.Current.LocalStorage.Path + "/" + FILENAME, FileMode.Open))
                    {
                        DataContractSerializer bin = new DataContractSerializer(typeof(RosterStorage));
                        RosterStorage storage = (RosterStorage)bin.ReadObject(stream);
                        stream.Close();
                        stream.Dispose();

                        ExpirationDate = storage.ExpirationDate;
                        Rosters = storage.Rosters;
                    }
                }
            }
            catch (Exception e)
            {
                // A corrupt cache is treated as expired and deleted, and error code 1 is recorded.
                ExpirationDate = DateTime.Now;

                if (File.Exists(FileSystem.Current.LocalStorage.Path + "/" + FILENAME))
                    File.Delete(FileSystem.Current.LocalStorage.Path + "/" + FILENAME);

                errorCode += "1";
                errorMessage += e.Message + " | ";
            }

            // When offline, an expired or empty cache is kept as loaded and no refresh happens.
            if (DateTime.Now >= ExpirationDate && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The waiting popup is not awaited; it is popped after parsing or in the outer
                // catch.
                PopupNavigation.Instance.PushAsync(new WaitingNotification(""));

                try
                {
                    Exception e1 = null;
                    // Cleared before the fetch, so a failed fetch leaves an empty list rather than
                    // stale rosters.
                    Rosters = new List<LegacyRosterItem>();

                    List<Dictionary<string, string>> results = await DependencyService.Get<IHLM>().GetRosters(false);
                    foreach (Dictionary<string, string> dictionary in results)
                    {
                        try
                        {
                            LegacyRosterItem item = new LegacyRosterItem("roster");

                            item.Author = dictionary["author"].ToString();
                            item.URL = dictionary["url"].ToString();
                            item.Name = dictionary["name"].ToString();
                            item.Description = dictionary["description"].ToString();
                            item.Downloads = Convert.ToInt32(dictionary["download"].ToString());
                            // Accepts either decimal separator, so "1,5" and "1.5" both parse as
                            // 1.5.
                            item.Size = float.Parse(dictionary["size"].ToString().Replace(",", "."), CultureInfo.InvariantCulture.NumberFormat);
                            item.Id = SportLeague.Instance.Rosters.Count + 1;
                            // The date string is day/month/year, so its parts go into the DateTime
                            // constructor in reverse order.
                            string[] date = dictionary["date"].ToString().Split('/');
                            item.Date = new DateTime(Convert.ToInt32(date[2]), Convert.ToInt32(date[1]), Convert.ToInt32(date[0]));
                            item.FirestoreId = dictionary["id"].ToString();

                            this.Rosters.Add(item);
                        }
                        catch (Exception e)
                        {
                            // A malformed entry is skipped. Each one adds a 2 to the code, and
                            // only the last exception is logged separately.
                            e1 = e;
                            errorCode += "2";
                            errorMessage += e.Message + " | ";
                        }
                    }

                    try
                    {
                        await PopupNavigation.Instance.PopAsync();
                        // Saves whatever entries parsed, even if some or all failed; saving is
                        // skipped if popping the popup throws.
                        this.Save();
                    }
                    catch (Exception e2)
                    {
                        DependencyService.Get<IHLM>().LogException("COMMUNITY ROSTERS SAVE: "
                            + e2.Message + " STK: " + e2.StackTrace);
                    }

                    if (e1 != null)
                        DependencyService.Get<IHLM>().LogException("COMMUNITY ROSTERS INSIDE: "
                            + e1.Message + " STK: " + e1.StackTrace);
                }
                catch (Exception e)
                {
                    await PopupNavigation.Instance.PopAsync();
                    DependencyService.Get<IHLM>().LogException("COMMUNITY ROSTERS OUTSIDE: "
+ e.Message + " STK: " + e.StackTrace);
                    // Only failures outside the per-entry parsing, such as the fetch itself, reach
                    // the user as a notification.
                    Controller.Notification("An error occured, try again later", NotificationType.Error);
                    errorCode += "3";
                    errorMessage += e.Message + " | ";
                }
            }

            // Codes accumulate, so "12" means the cache read failed and one remote entry was
            // malformed.
            if (errorCode != "")
                DependencyService.Get<IHLM>().LogException("CR: " + errorCode + " " + errorMessage);
        }
    }
}
