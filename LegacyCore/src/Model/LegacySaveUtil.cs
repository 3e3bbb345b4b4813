using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// Reads and writes the app's files (settings, user id, play time, challenge progression) and
    /// the careers' save files.
    /// </summary>
    public class LegacySaveUtil
    {
        /// <summary>
        /// The challenge progression, under the loader's root: one challenge a line.
        /// </summary>
        public const string CHALLENGE_FILE = "challenges.txt";

        public static LegacyChallengeWrapper LoadChallengeProgression()
        {
            // Without a saved progression the league builds its own challenges.
            string file = SportLeague.Instance.FileLoad.Path() + "/" + CHALLENGE_FILE;
            if (!File.Exists(file))
            {
                return null;
            }
            LegacyChallengeWrapper wrapper = new LegacyChallengeWrapper();
            foreach (string line in File.ReadAllLines(file).Where(x => x != ""))
            {
                wrapper.Challenges.Add(new LegacyChallenge(line));
            }
            return wrapper;
        }
        public LegacySaveUtil()
        {
        }
        /// <summary>
        /// Replaces the league's game with the career of the save file (its autosave with auto),
        /// which then continues where it was saved.
        /// </summary>
        public static void Load(LegacySaveFile saveFile, bool auto)
        {
            string[] lines = File.ReadAllLines(saveFile.GetFile(auto));
            SportLeague.Instance.LoadSave(lines);
            SportLeague.Instance.SaveFile = saveFile;
        }

        /// <summary>
        /// Writes the progression of every challenge, so that it is kept across starts.
        /// </summary>
        public static void SaveChallengeProgression()
        {
            File.WriteAllLines(SportLeague.Instance.FileLoad.Path() + "/" + CHALLENGE_FILE, SportLeague.Instance.Challenges.Select(x => x.GetLoadString()));
        }

        /// <summary>
        /// Writes the league's career into the file: to a temporary file first, so that a failed
        /// save leaves the previous one whole.
        /// </summary>
        public void Write(string file)
        {
            List<string> lines = SportLeague.Instance.GetSaveLines();
            File.WriteAllLines(file + ".tmp", lines);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            File.Move(file + ".tmp", file);
        }
        public static string LoadAppConfig(string path)
        {
            return File.ReadAllText(path + "/appconfig.txt");
        }
        public static LegacyConfig LoadConfig(string path)
        {
            // One "Name=Value" line a setting; a setting the file lacks keeps its default.
            LegacyConfig config = SportLeague.Instance.Factory.LegacyConfig(SportLeague.Instance.Factory.LegacyConfig());
            foreach (string line in File.ReadAllLines(path + "/config.chlm"))
            {
                int index = line.IndexOf('=');
                PropertyInfo property = typeof(LegacyConfig).GetProperty(line.Substring(0, index));
                property.SetValue(config, Convert.ChangeType(line.Substring(index + 1), property.PropertyType, CultureInfo.InvariantCulture));
            }
            return config;
        }
        public static long LoadTime(string path)
        {
            return Convert.ToInt64(File.ReadAllText(path + "/apptime.txt"), CultureInfo.InvariantCulture);
        }
        public static string LoadUserId(string path)
        {
            string userId = File.ReadAllText(path + "/userId.txt").Trim();
            // An empty file is unreadable: the caller then makes a new id.
            return Guid.Parse(userId).ToString();
        }
        public static void SaveAppConfig(string content, string path)
        {
            File.WriteAllText(path + "/appconfig.txt", content);
        }
        public static void SaveConfig(LegacyConfig config, string path)
        {
            File.WriteAllLines(path + "/config.chlm", typeof(LegacyConfig).GetProperties().Where(x => x.CanWrite)
                .Select(x => x.Name + "=" + Convert.ToString(x.GetValue(config), CultureInfo.InvariantCulture)));
        }
        public static void SaveTime(long time, string path)
        {
            File.WriteAllText(path + "/apptime.txt", time.ToString(CultureInfo.InvariantCulture));
        }
        public static void SaveUserId(string userId, string path)
        {
            File.WriteAllText(path + "/userId.txt", userId);
        }

        #region Save records

        private const string NULL = "\\0";

        private static readonly Dictionary<Type, List<PropertyInfo>> stateProperties = new Dictionary<Type, List<PropertyInfo>>();

        /// <summary>
        /// The part of an object's save record that its load string doesn't carry: "Name=value"
        /// for every property, public or not, holding plain data (numbers, text, dates, enums, and
        /// arrays, lists and tuples of them), in name order. The objects it holds are written as
        /// records of their own.
        /// </summary>
        internal static List<string> GetState(object o)
        {
            return GetStateProperties(o.GetType()).Select(x => x.Name + "=" + Encode(x.GetValue(o), x.PropertyType)).ToList();
        }

        /// <summary>
        /// Sets back the properties written by GetState; a field that the object no longer has is
        /// skipped.
        /// </summary>
        internal static void SetState(object o, IEnumerable<string> fields)
        {
            List<PropertyInfo> properties = GetStateProperties(o.GetType());
            foreach (KeyValuePair<string, string> field in ToFields(fields))
            {
                PropertyInfo property = properties.FirstOrDefault(x => x.Name == field.Key);
                property?.SetValue(o, Decode(field.Value, property.PropertyType));
            }
        }

        /// <summary>
        /// The "Name=value" fields of a record by name, the values still encoded.
        /// </summary>
        internal static Dictionary<string, string> ToFields(IEnumerable<string> fields)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string field in fields.Where(x => x.Contains("=")))
            {
                int index = field.IndexOf('=');
                result[field.Substring(0, index)] = field.Substring(index + 1);
            }
            return result;
        }

        /// <summary>
        /// A text with the characters that separate fields, list items and tuple items escaped;
        /// null is written as \0.
        /// </summary>
        internal static string Escape(string text)
        {
            if (text == null)
            {
                return NULL;
            }
            return text.Replace("\\", "\\\\").Replace(SportLeague.Instance.SEPARATOR, "\\s").Replace(",", "\\c").Replace(":", "\\o")
                .Replace("\n", "\\n").Replace("\r", "\\r");
        }

        internal static string Unescape(string text)
        {
            if (text == NULL)
            {
                return null;
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\\' || i == text.Length - 1)
                {
                    result.Append(text[i]);
                    continue;
                }
                char code = text[++i];
                result.Append(code == 's' ? SportLeague.Instance.SEPARATOR : code == 'c' ? "," : code == 'o' ? ":" : code == 'n' ? "\n" : code == 'r' ? "\r" : code.ToString());
            }
            return result.ToString();
        }

        /// <summary>
        /// A value as text: list items are joined by the list character, ',' at the top and ':'
        /// for an array inside a list; tuple items by ':'.
        /// </summary>
        internal static string Encode(object value, Type type, char list = ',')
        {
            if (value == null)
            {
                return NULL;
            }
            Type element = GetElementType(type);
            if (element != null)
            {
                return string.Join(list.ToString(), ((System.Collections.IEnumerable)value).Cast<object>().Select(x => Encode(x, element, ':')));
            }
            if (IsTuple(type))
            {
                return string.Join(":", type.GetFields().Select(x => Encode(x.GetValue(value), x.FieldType)));
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
            {
                return Escape((string)value);
            }
            if (type == typeof(DateTime))
            {
                return ((DateTime)value).Ticks.ToString(CultureInfo.InvariantCulture);
            }
            if (type == typeof(float))
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }
            if (type == typeof(double))
            {
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Decode(string text, Type type, char list = ',')
        {
            if (text == NULL)
            {
                return null;
            }
            Type element = GetElementType(type);
            if (element != null)
            {
                string[] items = text.Length == 0 ? new string[0] : text.Split(list);
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Length);
                    for (int i = 0; i < items.Length; i++)
                    {
                        array.SetValue(Decode(items[i], element, ':'), i);
                    }
                    return array;
                }
                System.Collections.IList result = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (string item in items)
                {
                    result.Add(Decode(item, element, ':'));
                }
                return result;
            }
            if (IsTuple(type))
            {
                string[] items = text.Split(':');
                FieldInfo[] fields = type.GetFields();
                return Activator.CreateInstance(type, fields.Select((x, i) => Decode(items[i], x.FieldType)).ToArray());
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
            {
                return Unescape(text);
            }
            if (type == typeof(DateTime))
            {
                return new DateTime(Convert.ToInt64(text, CultureInfo.InvariantCulture));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The properties GetState writes: read and write, of plain data, the most derived one
        /// of each name.
        /// </summary>
        private static List<PropertyInfo> GetStateProperties(Type type)
        {
            lock (stateProperties)
            {
                if (!stateProperties.TryGetValue(type, out List<PropertyInfo> properties))
                {
                    properties = new List<PropertyInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        properties.AddRange(t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(x => x.CanRead && x.CanWrite && x.GetIndexParameters().Length == 0 && IsData(x.PropertyType) && properties.All(y => y.Name != x.Name)).ToList());
                    }
                    properties = properties.OrderBy(x => x.Name, StringComparer.Ordinal).ToList();
                    stateProperties[type] = properties;
                }
                return properties;
            }
        }

        private static bool IsPlain(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
        }

        private static bool IsTuple(Type type)
        {
            return type.IsGenericType && type.FullName.StartsWith("System.ValueTuple`") && type.GetGenericArguments().All(IsPlain);
        }

        /// <summary>
        /// The item type of an array or a list of plain data (an item may also be a tuple or an
        /// array of plain data); null for any other type.
        /// </summary>
        private static Type GetElementType(Type type)
        {
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            return element != null && (IsPlain(element) || IsTuple(element) || (element.IsArray && IsPlain(element.GetElementType()))) ? element : null;
        }

        private static bool IsData(Type type)
        {
            return IsPlain(type) || IsTuple(type) || GetElementType(type) != null;
        }

        #endregion
    }
}
