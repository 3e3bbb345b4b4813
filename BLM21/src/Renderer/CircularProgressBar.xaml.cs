/*
 * Shows a progress ring with two labels inside a ContentView, and exposes four bindable properties
 * that the constructor binds to the XAML children `text`, `number` and `ring`. Setting a property
 * therefore updates what is drawn. Assigning `Percent` through its CLR setter also recolors the
 * ring from a four-stop gradient. The sizing methods change the ring and fonts after construction
 * and override the XAML values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircularProgressBar : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CircularProgressBar), "OVR", BindingMode.TwoWay);
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(string), typeof(CircularProgressBar), "88", BindingMode.TwoWay);
        public static readonly BindableProperty RingColorProperty = BindableProperty.Create(nameof(RingColor), typeof(Color), typeof(CircularProgressBar), Color.FromHex("#6caf34"), BindingMode.TwoWay);
        /// <summary>
        /// Percent is a fraction. It is bound to ProgressBar.Progress, which works on a 0 to 1
        /// scale, so the 0.5f default draws a half-filled ring.
        /// </summary>
        public static readonly BindableProperty PercentProperty = BindableProperty.Create(nameof(Percent), typeof(float), typeof(CircularProgressBar), 0.5f, BindingMode.TwoWay);
        public EventHandler Clicked;
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
        public Color RingColor
        {
            get { return (Color)GetValue(RingColorProperty); }
            set { SetValue(RingColorProperty, value); }
        }
        public float Percent
        {
            get { return (float)GetValue(PercentProperty); }
            set
            {
                SetValue(PercentProperty, value);
                // Only assignments through this setter recolor the ring. A binding or SetValue on
                // PercentProperty skips this code. The stops pair with the colors by position: 0
                // is Unsatisfied, 0.5 is Unmotivated, 0.75 is Motivated and 1 is Very_Motivated.
                RingColor = BLM21.Control.Controller.ColorFromGradient(value, new Color[] {
                    BLM21.Control.Controller.GetColor(LegacyCore.Utils.Motivation.Unsatisfied),
                    BLM21.Control.Controller.GetColor(LegacyCore.Utils.Motivation.Unmotivated),
                    BLM21.Control.Controller.GetColor(LegacyCore.Utils.Motivation.Motivated),
                    BLM21.Control.Controller.GetColor(LegacyCore.Utils.Motivation.Very_Motivated), }, new float[] { 0f, 0.5f, 0.75f, 1f });
            }
        }
        public CircularProgressBar()
        {
            InitializeComponent();
            // Each binding uses this control as its source, so the children follow the bindable
            // properties and not the inherited BindingContext.
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            number.SetBinding(Label.TextProperty, new Binding(nameof(Number), source: this));
            ring.SetBinding(ProgressRingControl.Forms.Plugin.ProgressRing.RingProgressColorProperty, new Binding(nameof(RingColor), source: this));
            ring.SetBinding(ProgressBar.ProgressProperty, new Binding(nameof(Percent), source: this));
            // The theme color is read once here, so a later theme change does not reach these
            // labels.
            text.TextColor = BLM21.Control.Controller.Theme.MainTextColor;
            number.TextColor = BLM21.Control.Controller.Theme.MainTextColor;
        }

        public void SetNumberFontSize(int size)
        {
            number.FontSize = size;
        }
        /// <summary>
        /// Applies a fixed 50-unit compact layout with a thinner ring. A later SetSize call changes
        /// only the dimensions and keeps the thickness and font sizes.
        /// </summary>
        public void SetSmall()
        {
            number.FontSize = 15;
            text.FontSize = 8;
            ring.HeightRequest = 50;
            ring.WidthRequest = 50;
            ring.RingThickness = 4;
        }
        public void SetSize(int size)
        {
            ring.HeightRequest = size;
            ring.WidthRequest = size;
        }
    }
}
