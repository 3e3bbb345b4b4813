using System;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A team's jersey: the model number and its colours, each colour an {r, g, b} array. The
    /// stroke colours are read only when their Has...Stroke flag is set.
    /// Save() gives the saved form: TeamId, Model, ColorOne, ColorTwo, ColorThree, NameColor,
    /// NumberColor, NameStrokeColor, NumberStrokeColor, HasNameStroke, HasNumberStroke joined by
    /// SEPARATOR, each colour written "r,g,b" (a missing colour is empty).
    /// </summary>
    [Serializable]
    public class LegacyJersey
    {
        const char COLOR_SEPARATOR = ',';

        /// <summary>
        /// A teamId of -1 marks a jersey not yet bound to a team. Name and number start white.
        /// </summary>
        public LegacyJersey(int teamId, int model, int[] colorOne, int[] colorTwo, int[] colorThree)
        {
            TeamId = teamId;
            Model = model;
            ColorOne = colorOne;
            ColorTwo = colorTwo;
            ColorThree = colorThree;
            NameColor = new int[] { 255, 255, 255 };
            NumberColor = new int[] { 255, 255, 255 };
        }
        /// <summary>
        /// Rebuilds a jersey from Save()'s content.
        /// </summary>
        public LegacyJersey(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            TeamId = Convert.ToInt32(split[0]);
            Model = Convert.ToInt32(split[1]);
            ColorOne = ToColor(split[2]);
            ColorTwo = ToColor(split[3]);
            ColorThree = ToColor(split[4]);
            NameColor = ToColor(split[5]);
            NumberColor = ToColor(split[6]);
            NameStrokeColor = ToColor(split[7]);
            NumberStrokeColor = ToColor(split[8]);
            HasNameStroke = Convert.ToBoolean(split[9]);
            HasNumberStroke = Convert.ToBoolean(split[10]);
        }
        public int TeamId { get; set; }
        public int[] ColorOne { get; set; }
        public int[] ColorTwo { get; set; }
        public int[] ColorThree { get; set; }
        /// <summary>
        /// A copy whose colour arrays are copies too.
        /// </summary>
        public LegacyJersey Copy()
        {
            LegacyJersey copy = (LegacyJersey)MemberwiseClone();
            copy.ColorOne = (int[])ColorOne?.Clone();
            copy.ColorTwo = (int[])ColorTwo?.Clone();
            copy.ColorThree = (int[])ColorThree?.Clone();
            copy.NameColor = (int[])NameColor?.Clone();
            copy.NumberColor = (int[])NumberColor?.Clone();
            copy.NameStrokeColor = (int[])NameStrokeColor?.Clone();
            copy.NumberStrokeColor = (int[])NumberStrokeColor?.Clone();
            return copy;
        }
        public bool HasNameStroke { get; set; }
        public bool HasNumberStroke { get; set; }
        public int Model { get; set; }
        public int[] NameColor { get; set; }
        public int[] NameStrokeColor { get; set; }
        public int[] NumberColor { get; set; }
        public int[] NumberStrokeColor { get; set; }

        public string Save()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, TeamId, Model, ToString(ColorOne), ToString(ColorTwo), ToString(ColorThree),
                ToString(NameColor), ToString(NumberColor), ToString(NameStrokeColor), ToString(NumberStrokeColor), HasNameStroke, HasNumberStroke);
        }

        static string ToString(int[] color)
        {
            return color == null ? "" : string.Join(COLOR_SEPARATOR.ToString(), color);
        }

        static int[] ToColor(string text)
        {
            return text == "" ? null : text.Split(COLOR_SEPARATOR).Select(x => Convert.ToInt32(x)).ToArray();
        }
    }
}
