using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The identity shared by athletes, coaches, scouts and the manager.
    /// </summary>
    [Serializable]
    public abstract class Person
    {
        protected Person()
        {
            History = new List<History>();
        }

        public string FullName { get { return FirstName + " " + LastName; } }

        /// <summary>
        /// The first-name initial and the last name, e.g. "J. Smith".
        /// </summary>
        public string ShortName { get { return (string.IsNullOrEmpty(FirstName) ? "" : FirstName[0] + ". ") + LastName; } }

        /// <summary>
        /// The id the roster's face file is named after.
        /// </summary>
        public string GetFaceId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// The id the editors look the face image up with; the same file as GetFaceId.
        /// </summary>
        public string GetLogoId()
        {
            return GetFaceId();
        }

        /// <summary>
        /// Height is stored as feet and inches written one after the other (64 is 6'4'', 610 is
        /// 6'10''); metric gives centimetres of the feet and inches (6'4'' is 193 cm).
        /// </summary>
        public string GetHeight(bool imperial)
        {
            string h = Height.ToString();
            int inches = (h[0] - '0') * 12 + (h.Length > 1 ? int.Parse(h.Substring(1)) : 0);
            return imperial ? h[0] + "'" + h.Substring(1) + "''" : Conv.InchToCm(inches).ToString("0") + " cm";
        }

        /// <summary>
        /// Weight is stored in pounds.
        /// </summary>
        public string GetWeight(bool imperial)
        {
            return imperial ? Weight + " lbs" : Conv.LbsToKg(Weight).ToString("0") + " kg";
        }

        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Country Nationality { get; set; }
        public DateTime Birthday { get; set; }
        public int Height { get; set; }
        public int Weight { get; set; }
        public Handed Handed { get; set; }

        /// <summary>
        /// Completed years on the first day of the league year (YearStartingMonth of Year).
        /// </summary>
        public int Age
        {
            get
            {
                DateTime reference = new DateTime(SportLeague.Instance.Year, Math.Max(1, SportLeague.Instance.YearStartingMonth), 1);
                int age = reference.Year - Birthday.Year;
                return Birthday > reference.AddYears(-age) ? age - 1 : age;
            }
        }

        public int TeamId { get; set; }
        public string FacePath { get; set; }
        public string FaceId { get; set; }
        public List<History> History { get; set; }

        /// <summary>
        /// Adds the trophy to the list each kind of person keeps (Athlete.Trophy, LegacyCoach.Awards,
        /// LegacyManager.Trophies).
        /// </summary>
        public virtual void AddTrophy(LegacyTrophy trophy)
        {
        }

        #region Save format helpers

        /// <summary>
        /// The Person part of a save string, in this order: id, first name, last name, nationality,
        /// birthday (yyyy-MM-dd), height, weight, handed, team id, face path, face id.
        /// </summary>
        protected List<object> GetPersonLoadFields()
        {
            return new List<object> { Id, FirstName, LastName, Nationality, Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Height, Weight, Handed, TeamId, FacePath ?? "", FaceId ?? "" };
        }

        /// <summary>
        /// Reads the fields written by GetPersonLoadFields from index 0 and returns the next index.
        /// </summary>
        protected int LoadPerson(string[] split)
        {
            int index = 0;
            Id = ToInt(split[index++]);
            FirstName = split[index++];
            LastName = split[index++];
            Nationality = ToEnum<Country>(split[index++]);
            Birthday = DateTime.ParseExact(split[index++], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            Height = ToInt(split[index++]);
            Weight = ToInt(split[index++]);
            Handed = ToEnum<Handed>(split[index++]);
            TeamId = ToInt(split[index++]);
            FacePath = split[index++];
            FaceId = split[index++];
            return index;
        }

        /// <summary>
        /// Joins the fields with SEPARATOR; floats are written with the invariant culture.
        /// </summary>
        protected static string Join(IEnumerable<object> fields)
        {
            return string.Join(SportLeague.Instance.SEPARATOR, fields.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
        }

        protected static string[] Split(string content)
        {
            return content.Split(new[] { SportLeague.Instance.SEPARATOR }, StringSplitOptions.None);
        }

        protected static int ToInt(string s)
        {
            return Convert.ToInt32(s, CultureInfo.InvariantCulture);
        }

        protected static float ToFloat(string s)
        {
            return Convert.ToSingle(s, CultureInfo.InvariantCulture);
        }

        protected static T ToEnum<T>(string s)
        {
            return (T)Enum.Parse(typeof(T), s);
        }

        #endregion
    }
}
