/*
 * Defines the colour and text-size palette that pages read through HLMPage.Theme. Colours that
 * differ per look are abstract and supplied by subclasses such as LightTheme and DarkTheme, while
 * text sizes, brand colours and PrimaryTextColor are concrete and set here. This constructor runs
 * before any subclass constructor, so the defaults it sets, such as IsDarkTheme = false, can be
 * overwritten by a subclass.
 */
using Xamarin.Forms;

namespace BLM21.Visual
{
    public abstract class Theme
    {
        public abstract Color ContentColor { get; set; }

        public abstract Color TextColor { get; set; }

        public abstract Color LightTextColor { get; set; }

        public abstract Color DisabledColor { get; set; }

        public abstract Color EdgeColor { get; set; }

        public abstract Color ShadeTextColor { get; set; }

        /// <summary>
        /// The six sizes form an ascending scale chosen in the constructor by isSmall.
        /// </summary>
        public double VerySmallTextSize { get; set; }

        public double SmallTextSize { get; set; }

        public double TextSize { get; set; }

        public double BigTextSize { get; set; }

        public double VeryBigTextSize { get; set; }

        public double GiganticTextSize { get; set; }

        /// <summary>
        /// The brand colours and PrimaryTextColor are set in this constructor, so every subclass
        /// starts with the same values.
        /// </summary>
        public Color HLMRed { get; set; }

        public Color HLMBlue { get; set; }

        public Color HLMWhite { get; set; }

        public Color PrimaryTextColor { get; set; }

        public abstract Color SelectedTabIcon { get; set; }

        public abstract Color UnselectedTabIcon { get; set; }

        public abstract Color CalendarInsideActive { get; set; }

        public abstract Color CalendarOutsideActive { get; set; }

        public abstract Color MainTextColor { get; set; }

        public abstract Color ItemColor { get; set; }

        public abstract Color SeparatorColor { get; set; }

        public abstract Color BinaryColor { get; set; }

        public abstract Color LineupColor { get; set; }

        public abstract Color RowColor { get; set; }

        public abstract Color AlternateRowColor { get; set; }

        public abstract Color ChipBackgroundColor { get; set; }

        public abstract Color BorderColor { get; set; }

        public abstract Color DrawerSelectedColor { get; set; }

        public abstract Color PercentBarColor { get; set; }

        public abstract Color ListTextColor { get; set; }

        public abstract Color CalendarLight { get; set; }

        public abstract Color CalendarMedium { get; set; }

        public abstract Color CalendarDark { get; set; }

        public abstract Color SimulationBottomSheetColor { get; set; }

        /// <summary>
        /// Defaults to false in the constructor; DarkTheme sets it to true after this runs.
        /// </summary>
        public bool IsDarkTheme { get; set; }

        public Theme(bool isSmall)
        {
            IsDarkTheme = false;
            HLMRed = Color.FromHex("#ff5400");
            HLMBlue = Color.FromHex("#0a2b54");
            HLMWhite = new Color(255, 255, 255);
            PrimaryTextColor = Color.White;

            // isSmall shrinks each step: TextSize is 11 instead of 13 and GiganticTextSize 18
            // instead of 25, so the small scale spans 8 to 18 and the normal one 10 to 25.
            if (isSmall)
            {
                VerySmallTextSize = 8;
                SmallTextSize = 10;
                TextSize = 11;
                BigTextSize = 13;
                VeryBigTextSize = 15;
                GiganticTextSize = 18;
            }
            else
            {
                VerySmallTextSize = 10;
                SmallTextSize = 12;
                TextSize = 13;
                BigTextSize = 15;
                VeryBigTextSize = 18;
                GiganticTextSize = 25;
            }
        }
    }
}
