/*
 * Supplies the light colour palette by overriding every abstract colour of Theme with a settable
 * auto-property and filling each one in the constructor, mostly with near-white surfaces and black
 * or grey text. It adds nothing else to Theme, so text sizes and brand colours come from the base
 * constructor and IsDarkTheme stays false.
 */
using Xamarin.Forms;

namespace BLM21.Visual
{
    public class LightTheme : Theme
    {
        /// <summary>
        /// Each colour has a public setter, so a single slot can be changed after construction
        /// without building a new theme.
        /// </summary>
        public override Color ContentColor { get; set; }

        public override Color TextColor { get; set; }

        public override Color ShadeTextColor { get; set; }

        public override Color EdgeColor { get; set; }

        public override Color SelectedTabIcon { get; set; }

        public override Color UnselectedTabIcon { get; set; }

        public override Color CalendarInsideActive { get; set; }

        public override Color CalendarOutsideActive { get; set; }

        public override Color RowColor { get; set; }

        public override Color AlternateRowColor { get; set; }

        public override Color ChipBackgroundColor { get; set; }

        public override Color BorderColor { get; set; }

        public override Color ListTextColor { get; set; }

        public override Color CalendarLight { get; set; }

        public override Color CalendarMedium { get; set; }

        public override Color CalendarDark { get; set; }

        public override Color LineupColor { get; set; }

        public override Color MainTextColor { get; set; }

        public override Color ItemColor { get; set; }

        public override Color SeparatorColor { get; set; }

        public override Color BinaryColor { get; set; }

        public override Color DrawerSelectedColor { get; set; }

        public override Color SimulationBottomSheetColor { get; set; }

        public override Color PercentBarColor { get; set; }

        public override Color DisabledColor { get; set; }

        public override Color LightTextColor { get; set; }

        /// <summary>
        /// isSmall is passed on for the base text sizes; unlike DarkTheme, this constructor also
        /// sets both tab-icon colours.
        /// </summary>
        public LightTheme(bool isSmall) : base(isSmall)
        {
            MainTextColor = Color.FromRgb(0, 0, 0);
            ItemColor = Color.FromRgb(255, 255, 255);
            ContentColor = Color.FromRgb(250, 250, 250);
            // Mixes FromHex, FromRgb and named colours; "#f5f5f5" is the same as FromRgb(245, 245,
            // 245).
            SeparatorColor = Color.FromHex("#f5f5f5");
            BinaryColor = Color.FromRgb(255, 255, 255);
            LightTextColor = Color.Gray;
            DrawerSelectedColor = Color.LightGray;
            SimulationBottomSheetColor = Color.FromRgb(252, 252, 252);
            PercentBarColor = Color.LightGray;

            // FromRgba with integers takes alpha on a 0–255 scale, so 98 gives black at about 38%
            // opacity (98 / 255 ≈ 0.38).
            TextColor = Color.FromRgba(0, 0, 0, 98);
            EdgeColor = Color.FromRgb(255, 255, 255);
            ShadeTextColor = Color.Red;
            SelectedTabIcon = Color.FromRgb(25, 25, 25);
            UnselectedTabIcon = Color.FromRgb(172, 172, 172);
            LineupColor = Color.FromRgb(114, 114, 114);
            CalendarInsideActive = Color.FromRgb(224, 224, 224);
            CalendarOutsideActive = Color.FromRgb(255, 255, 255);
            // RowColor (244) is the darker of the alternating pair and AlternateRowColor is pure
            // white.
            RowColor = Color.FromRgb(244, 244, 244);
            AlternateRowColor = Color.FromRgb(255, 255, 255);
            ChipBackgroundColor = Color.FromRgb(227, 227, 227);
            // BorderColor is the same (214,216,218) as in DarkTheme.
            BorderColor = Color.FromRgb(214, 216, 218);
            ListTextColor = Color.Black;
            // Calendar shades step down from 245 to 231 to 224, so Light, Medium and Dark stay
            // distinct in this theme.
            CalendarLight = Color.FromRgb(245, 245, 245);
            CalendarMedium = Color.FromRgb(231, 231, 231);
            CalendarDark = Color.FromRgb(224, 224, 224);
            DisabledColor = Color.DarkGray;
        }
    }
}
