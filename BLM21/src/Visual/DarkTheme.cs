/*
 * Supplies the dark colour palette by overriding every abstract colour of Theme with a settable
 * auto-property and filling most of them with fixed RGB values in the constructor, after the base
 * constructor has set the shared text sizes and brand colours. It also marks itself as dark, so
 * code that holds only a Theme can branch on IsDarkTheme. DeepDark derives from it and changes
 * only the content background.
 */
using Xamarin.Forms;

namespace BLM21.Visual
{
    public class DarkTheme : Theme
    {
        /// <summary>
        /// Each colour has a public setter as well as a getter, so a caller can change a single
        /// slot of the palette after construction.
        /// </summary>
        public override Color ContentColor { get; set; }

        public override Color TextColor { get; set; }

        public override Color ShadeTextColor { get; set; }

        public override Color EdgeColor { get; set; }

        /// <summary>
        /// SelectedTabIcon and UnselectedTabIcon are not assigned in the constructor below, so they
        /// keep default(Color) unless something sets them later.
        /// </summary>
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

        public override Color DisabledColor { get; set; }

        public override Color LightTextColor { get; set; }
        public override Color SimulationBottomSheetColor { get; set; }
        public override Color PercentBarColor { get; set; }

        /// <summary>
        /// isSmall goes straight to Theme, which picks the smaller text-size scale; none of the
        /// colour assignments below depend on it.
        /// </summary>
        public DarkTheme(bool isSmall) : base(isSmall)
        {
            // Surfaces run from near-black content (1,1,1) up to dark-grey items (30,32,34) and
            // chips (57,57,61), with white main text on top.
            MainTextColor = Color.FromRgb(255, 255, 255);
            ItemColor = Color.FromRgb(30, 32, 34);
            ContentColor = Color.FromRgb(1, 1, 1);
            SeparatorColor = Color.FromRgb(47, 47, 50);
            BinaryColor = Color.FromRgb(0, 0, 0);
            LightTextColor = Color.FromRgb(121, 121, 127);
            ChipBackgroundColor = Color.FromRgb(57, 57, 61);
            DrawerSelectedColor = Color.FromRgb(66, 66, 66);
            SimulationBottomSheetColor = Color.FromRgb(16, 16, 16);
            PercentBarColor = Color.FromRgb(25, 27, 29);

            TextColor = Color.FromRgb(255, 255, 255);
            EdgeColor = Color.FromRgb(41, 41, 41);
            ShadeTextColor = Color.FromRgb(150, 150, 150);
            CalendarInsideActive = Color.FromRgb(224, 224, 224);
            CalendarOutsideActive = Color.FromRgb(255, 255, 255);

            LineupColor = Color.FromRgb(255, 255, 255);
            // RowColor (46,47,47) is the lighter of the alternating pair, the reverse of
            // LightTheme, where Row is the darker one.
            RowColor = Color.FromRgb(46, 47, 47);
            AlternateRowColor = Color.FromRgb(35, 36, 36);
            BorderColor = Color.FromRgb(214, 216, 218);
            ListTextColor = Color.FromRgb(224, 224, 224);
            CalendarLight = Color.FromRgb(30, 32, 34);
            // CalendarMedium, CalendarDark and DisabledColor all share (24,24,24), so in this
            // theme they cannot be told apart.
            CalendarMedium = Color.FromRgb(24, 24, 24);
            CalendarDark = Color.FromRgb(24, 24, 24);
            DisabledColor = Color.FromRgb(24, 24, 24);

            // Set last, after the base constructor has set it to false; DarkTheme and DeepDark
            // therefore report true while LightTheme keeps false.
            IsDarkTheme = true;
        }
    }
}
