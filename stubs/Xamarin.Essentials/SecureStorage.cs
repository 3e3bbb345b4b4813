// Stand-in for Xamarin.Essentials' SecureStorage (the served package only throws off the phone):
// the values are kept in the file securestorage.txt in the app's data folder (env BLM21_DATA),
// which starts empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(StandIns.DataFolder.Path, "securestorage.txt");

        /// <summary>
        /// The value stored under <paramref name="key"/>, or null when there is none.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            lock (Gate)
            {
                Read().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                // One escaped "key=value" per line, so keys and values may hold any character.
                File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var at = line.IndexOf('=');
                    if (at > 0)
                        values[Uri.UnescapeDataString(line.Substring(0, at))] = Uri.UnescapeDataString(line.Substring(at + 1));
                }
            }
            return values;
        }
    }
}
