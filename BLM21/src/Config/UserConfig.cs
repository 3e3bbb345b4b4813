using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Visual;
using LegacyCore.Model;
using PCLStorage;
using System;
using System.Collections.Generic;

namespace BLM21.Config
{
    public class UserConfig
    {
        public Lang Lang { get; set; }
        public Device Device { get; set; }
        public Theme Theme { get; set; }
        private bool IsSmall { get; set; }

        public bool LoggedIn { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The SecureStorage key that holds the password, which the config file leaves empty.
        /// </summary>
        public const string PasswordKey = "password";

        public int LastUploadDay { get; set; }

        /// <summary>
        /// Only this constructor sets IsSmall, which Loadify passes to the theme it builds; the
        /// other constructor leaves it false.
        /// </summary>
        public UserConfig(bool isSmall)
        {
            this.IsSmall = isSmall;
        }

        public UserConfig(Lang lang, Device device, Theme theme)
        {
            Lang = lang;
            Device = device;
            Theme = theme;
        }

        /// <summary>
        /// Joins the fields with ';' in the order Loadify reads them, e.g. Fr, dark theme, "a@b",
        /// "bob", day 42 gives "Fr;1;a@b;bob;;42".
        /// </summary>
        public string Stringify()
        {
            List<string> properties = new List<string>();
            properties.Add(Lang.ToString());
            properties.Add((Theme.IsDarkTheme) ? "1" : "0");

            properties.Add(Email);
            properties.Add(Username);
            // The password slot is always written empty, since the password goes to SecureStorage
            // under PasswordKey.
            properties.Add("");

            properties.Add(LastUploadDay.ToString());

            string result = "";
            for (int i = 0; i < properties.Count; i++)
            {
                result += ";" + properties[i];
            }

            // Drops the leading ';' that the loop puts before the first field.
            return result.Substring(1);
        }

        /// <summary>
        /// Needs at least two fields; with three or four, reading data[3] or data[4] throws.
        /// </summary>
        public void Loadify(string input)
        {
            string[] data = input.Split(';');
            // Any value other than "Fr" falls back to English.
            Lang = (data[0] == "Fr") ? Lang.Fr : Lang.En;

            if (data[1] == "0")
                Theme = new LightTheme(IsSmall);
            else
                Theme = new DarkTheme(IsSmall);

            if (data.Length > 2)
            {
                Email = data[2];
                Username = data[3];
                // From a string made by Stringify this is the empty slot, so the password has to
                // be read back from SecureStorage.
                Password = data[4];
            } else
            {
                Email = "";
                Username = "";
                Password = "";
            }

            if (data.Length > 5)
            {
                // Convert.ToInt32 throws on non-numeric text and returns 0 for an empty field.
                LastUploadDay = Convert.ToInt32(data[5]);
            } else
            {
                // -1 marks that no upload day was stored.
                LastUploadDay = -1;
            }
        }

        public void Login(string email, string username, string password)
        {
            this.LoggedIn = true;
            this.Email = email;
            this.Username = username;
            this.Password = password;
            Xamarin.Essentials.SecureStorage.SetAsync(PasswordKey, password);

            // Saves the config held by Controller.UserConfig, not necessarily this instance.
            LegacySaveUtil.SaveAppConfig(Controller.UserConfig.Stringify(), FileSystem.Current.LocalStorage.Path);
        }

        public void Logout()
        {
            this.LoggedIn = false;
            this.Email = "";
            this.Username = "";
            this.Password = "";
            Xamarin.Essentials.SecureStorage.SetAsync(PasswordKey, "");

            LegacySaveUtil.SaveAppConfig(Controller.UserConfig.Stringify(), FileSystem.Current.LocalStorage.Path);
        }

        public void SetUpload()
        {
            // Local day of the year, 1 to 366, so the same day in another year gives the same
            // value.
            this.LastUploadDay = System.DateTime.Now.DayOfYear;

            LegacySaveUtil.SaveAppConfig(Controller.UserConfig.Stringify(), FileSystem.Current.LocalStorage.Path);
        }
    }
}
