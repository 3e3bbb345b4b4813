/*
 * Persists a purchase marker as a local file whose only stored value is an expiry date three weeks
 * after the last save. Save stamps the date with SetToken and serializes the token; Load reads the
 * file back and copies its date; IsValid parses that date and compares it with the current time. A
 * token never saved or not loaded keeps an empty date and is invalid.
 */
using System;
using System.IO;
using PCLStorage;
using System.Runtime.Serialization;

namespace BLM21.Control
{
    [Serializable]
    public class PurchaseToken
    {
        private string Content
        {
            get { return "hlmproSecuredKey"; }
        }
        private string Date { get; set; }

        public PurchaseToken()
        {
            Date = "";
        }

        public void SetToken()
        {
            DateTime now = DateTime.Now;
            now = now.AddDays(21);
            // Written as year;month;day with no zero padding, which is the form IsValid splits and
            // parses.
            Date = now.Year + ";" + now.Month + ";" + now.Day;
        }

        public bool IsValid()
        {
            if (this.Content == "hlmproSecuredKey")
            {
                try
                {
                    if (this.Date != "")
                    {
                        string[] date = this.Date.Split(';');
                        int year = Convert.ToInt32(date[0]);
                        int month = Convert.ToInt32(date[1]);
                        int day = Convert.ToInt32(date[2]);
                        // The parsed date is midnight at the start of the expiry day, so validity
                        // ends as that day begins.
                        if (new DateTime(year, month, day) >= DateTime.Now)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A malformed or incomplete date string counts as invalid instead of throwing.
                    return false;
                }
            }
            return false;
        }

        public void Save()
        {
            // Each save pushes the expiry to 21 days from now.
            SetToken();

            using (Stream stream = File.Open(FileSystem.Current.LocalStorage.Path + "/appsig.bin", FileMode.Create))
            {
                DataContractSerializer bin = new DataContractSerializer(typeof(PurchaseToken));
                bin.WriteObject(stream, this);
            }
        }

        public void Load()
        {
            try
            {
                using (Stream stream = File.Open(FileSystem.Current.LocalStorage.Path + "/appsig.bin", FileMode.Open))
                {
                    DataContractSerializer bin = new DataContractSerializer(typeof(PurchaseToken));
                    PurchaseToken appsig = (PurchaseToken)bin.ReadObject(stream);
                    stream.Close();
                    stream.Dispose();
                    // Only the date is copied; a missing or unreadable file leaves the current
                    // date as it was.
                    this.Date = appsig.Date;
                }
            }
            catch (Exception e)
            {}
        }
    }
}
