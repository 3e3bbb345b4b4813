/*
 * Shows a row of ten tinted images whose tint marks a level: images up to an index derived from a
 * potential value get a color picked from a motivation value, and the rest get an inactive color.
 * Every constructor first builds the images from XAML, then gathers them in order into a list that
 * the other methods index. The parameterless constructor binds each image's tint to one of ten
 * bindable color properties, so a host can color them from outside. The other constructors instead
 * compute tints through SetPotential and SetColor, and SetShort and SetSmall trim or shrink the
 * row.
 */
using Plugin.CrossPlatformTintedImage.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PotentialView : ContentView
    {
        /// <summary>
        /// Ten bindable colors, one per image, all defaulting to transparent; they only reach the
        /// images through the bindings made in the parameterless constructor.
        /// </summary>
        public static readonly BindableProperty ColorOneProperty = BindableProperty.Create("ColorOne", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorTwoProperty = BindableProperty.Create("ColorTwo", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorThreeProperty = BindableProperty.Create("ColorThree", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorFourProperty = BindableProperty.Create("ColorFour", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorFiveProperty = BindableProperty.Create("ColorFive", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorSixProperty = BindableProperty.Create("ColorSix", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorSevenProperty = BindableProperty.Create("ColorSeven", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorEightProperty = BindableProperty.Create("ColorEight", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorNineProperty = BindableProperty.Create("ColorNine", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ColorTenProperty = BindableProperty.Create("ColorTen", typeof(Color), typeof(PotentialView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Holds the tints last computed by SetColor, one per image in list order; it is replaced
        /// by a new array on each call and is null before the first.
        /// </summary>
        public Color[] Colors { get; set; }
        /// <summary>
        /// Index of the last image drawn in the active color, set by SetPotential; a value of 9 or
        /// more lights all ten images, and a negative value lights none.
        /// </summary>
        public int PotentialValue { get; set; }
        public int StarCount { get; set; }
        public Color ColorOne
        {
            get { return (Color)GetValue(ColorOneProperty); }
            set { SetValue(ColorOneProperty, value); }
        }
        public Color ColorTwo
        {
            get { return (Color)GetValue(ColorTwoProperty); }
            set { SetValue(ColorTwoProperty, value); }
        }
        public Color ColorThree
        {
            get { return (Color)GetValue(ColorThreeProperty); }
            set { SetValue(ColorThreeProperty, value); }
        }
        public Color ColorFour
        {
            get { return (Color)GetValue(ColorFourProperty); }
            set { SetValue(ColorFourProperty, value); }
        }
        public Color ColorFive
        {
            get { return (Color)GetValue(ColorFiveProperty); }
            set { SetValue(ColorFiveProperty, value); }
        }
        public Color ColorSix
        {
            get { return (Color)GetValue(ColorSixProperty); }
            set { SetValue(ColorSixProperty, value); }
        }
        public Color ColorSeven
        {
            get { return (Color)GetValue(ColorSevenProperty); }
            set { SetValue(ColorSevenProperty, value); }
        }
        public Color ColorEight
        {
            get { return (Color)GetValue(ColorEightProperty); }
            set { SetValue(ColorEightProperty, value); }
        }
        public Color ColorNine
        {
            get { return (Color)GetValue(ColorNineProperty); }
            set { SetValue(ColorNineProperty, value); }
        }
        public Color ColorTen
        {
            get { return (Color)GetValue(ColorTenProperty); }
            set { SetValue(ColorTenProperty, value); }
        }
        /// <summary>
        /// The ten images in the order One to Ten; SetColor, SetSmall and SetShort all work by
        /// index into this list.
        /// </summary>
        private List<TintedImage> Images { get; set; }
        public PotentialView()
        {
            InitializeComponent();
            StarCount = 5;
            // SetImages has to run after InitializeComponent, which creates the image fields, or
            // the list would hold nulls.
            SetImages();
            // Each binding uses this view as its source, so setting ColorOne through ColorTen on
            // the view retints the matching image.
            imgOne.SetBinding(TintedImage.TintColorProperty, new Binding("ColorOne", BindingMode.Default, source: this));
            imgTwo.SetBinding(TintedImage.TintColorProperty, new Binding("ColorTwo", BindingMode.Default, source: this));
            imgThree.SetBinding(TintedImage.TintColorProperty, new Binding("ColorThree", BindingMode.Default, source: this));
            imgFour.SetBinding(TintedImage.TintColorProperty, new Binding("ColorFour", BindingMode.Default, source: this));
            imgFive.SetBinding(TintedImage.TintColorProperty, new Binding("ColorFive", BindingMode.Default, source: this));
            imgSix.SetBinding(TintedImage.TintColorProperty, new Binding("ColorSix", BindingMode.Default, source: this));
            imgSeven.SetBinding(TintedImage.TintColorProperty, new Binding("ColorSeven", BindingMode.Default, source: this));
            imgEight.SetBinding(TintedImage.TintColorProperty, new Binding("ColorEight", BindingMode.Default, source: this));
            imgNine.SetBinding(TintedImage.TintColorProperty, new Binding("ColorNine", BindingMode.Default, source: this));
            imgTen.SetBinding(TintedImage.TintColorProperty, new Binding("ColorTen", BindingMode.Default, source: this));
        }

        public PotentialView(LegacyCore.Utils.Potential potential, LegacyCore.Utils.Motivation motivation)
        {
            InitializeComponent();
            SetImages();
            StarCount = 5;
            SetPotential(potential, motivation);
        }

        public PotentialView(LegacyCore.Utils.Motivation motivation)
        {
            InitializeComponent();
            SetImages();
            SetShort();
            // default(Potential) is the enum's zero value, so PotentialValue becomes 9 and both
            // images left visible by SetShort get the active color.
            SetPotential(default(LegacyCore.Utils.Potential), motivation);
        }

        public PotentialView(LegacyCore.Model.Athlete athlete)
        {
            InitializeComponent();
            SetImages();
            // The athlete's values are cast to the enum types that SetPotential takes, the same
            // path as SetPotential(Athlete).
            SetPotential((LegacyCore.Utils.Potential)athlete.GetPotential(), (LegacyCore.Utils.Motivation)athlete.GetMotivation());
        }

        private void SetImages()
        {
            Images = new List<TintedImage>()
            {
                imgOne,
                imgTwo,
                imgThree,
                imgFour,
                imgFive,
                imgSix,
                imgSeven,
                imgEight,
                imgNine,
                imgTen
            };
        }

        //Set colors
        public void SetColor(Color color, Color? inactiveColor = null)
        {
            // A null inactiveColor falls back to the theme's light text color.
            Color inactive = inactiveColor == null ? Control.Controller.Theme.LightTextColor : inactiveColor.Value;
            Colors = new Color[Images.Count];
            for (int i = 0; i < Images.Count; i++)
            {
                // The comparison is inclusive: with PotentialValue 4, images 0 through 4 (five
                // images) take color and images 5 through 9 take inactive.
                if(i <= PotentialValue)
                {
                    Colors[i] = color;
                }
                else
                {
                    Colors[i] = inactive;
                }
                // Tints are pushed straight to the images as well as being stored in Colors.
                Images[i].TintColor = Colors[i];
            }
        }

        public void SetPotential(LegacyCore.Model.Athlete athlete)
        {
            SetPotential((LegacyCore.Utils.Potential)athlete.GetPotential(), (LegacyCore.Utils.Motivation)athlete.GetMotivation());
        }

        public void SetPotential(LegacyCore.Utils.Potential potential, LegacyCore.Utils.Motivation motivation)
        {
            // Inverts the potential as 9 minus its integer value; a potential whose value is 3
            // gives 6, so SetColor lights images 0 through 6, while a value of 9 gives 0 and
            // lights only image 0.
            PotentialValue = 8 - (int)potential + 1;
            // The active color comes from Controller.GetColor for the motivation, and the inactive
            // color is left to SetColor's theme default.
            SetColor(Control.Controller.GetColor(motivation));
        }

        public void SetSmall()
        {
            foreach (TintedImage image in Images)
            {
                // A fixed size of 7 wide by 14 high is applied to every image, hidden ones
                // included.
                image.HeightRequest = 14;
                image.WidthRequest = 7;
            }
        }

        public void SetShort()
        {
            StarCount = 1;
            // Starting at index 2 hides the last eight images, leaving imgOne and imgTwo visible;
            // they are hidden rather than removed, so SetColor still tints all ten.
            for (int i = 2; i < Images.Count; i++)
            {
                Images[i].IsVisible = false;
            }
        }
    }
}
