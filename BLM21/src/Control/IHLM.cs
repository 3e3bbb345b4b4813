/*
 * Platform services that shared code reaches through Xamarin.Forms DependencyService, as
 * RosterStorage does. They cover image and font loading, UI state tracking, rating and store
 * links, storage queries, the status bar color, exception and event logging, and remote
 * operations: uploads, user lookups, download counts, roster and namepack listings, credits and
 * purchase records.
 */
using Plugin.InAppBilling;
using SkiaSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.Control
{
    public interface IHLM
    {
        // Methods
        void LoadImage(int id);
        SKTypeface GetJerseyTypeFace();

        void SetActivePage(string name);
        void SetActiveButton(string name);
        void SetActiveDate(string name);
        void SetActiveTeam(string name);
        void SetInformation(string name);
        void SetTouchedButton(string name);
        void SetHistory(string name);
        void RateUs();
        void StoreIAP();
        long GetStorageSpace();
        void LogException(string message);
        void ObserveForGameController();
        int GetBottomMargin();
        void SetStatusBarColor(Color color);

        void FirestoreUpload(object doc, string collection);
        Task<bool> CheckIfUserExists(string email, string username);
        Task<string> GetUsername(string email);
        Task UpdateDownloadCount(string collection, string documentId);
        /// <summary>
        /// Each record is a string dictionary. RosterStorage passes false and reads the author,
        /// url, name, description, download, size, date and id keys.
        /// </summary>
        Task<List<Dictionary<string, string>>> GetRosters(bool pending);
        Task<List<Dictionary<string, string>>> GetNamepacks();
        string GetDownloadFolderPath();
        void OpenApp(string appId);

        Task<List<string>> GetCredits();

        Task DeletePendingRoster(string id);
        Task UploadPendingRoster(LegacyRosterItem roster);

        Task UploadPurchase(string adCampaing, InAppBillingPurchase purchase, string metadata);

        void LogEvent(string eventId);
    }
}
