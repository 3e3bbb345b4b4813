/*
 * Shows a team logo, league logo, flag or player face inside a rounded frame, with a second small
 * frame that can carry an emblem next to a face. Six bindable properties are wired to the XAML
 * children in the constructor. The SetTeam, SetLeague and SetPlayer overloads write straight to
 * those children instead of going through the properties. The constructor records the image's
 * vertical alignment and the emblem's visibility, so ResetEmblem can restore that layout after a
 * face display changes it. RowItemClick is a small text holder that implements IOnClick.
 */
using System;
using BLM21.Control;
using BLM21.Enumerable;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RoundImage : ContentView
	{
		/// <summary>
		/// The default is read once, when the static fields initialize, so it reflects whatever
		/// team was active then and not later changes.
		/// </summary>
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(RoundImage), Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), BindingMode.TwoWay);
		public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(RoundImage), "", BindingMode.TwoWay);
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(RoundImage), 25, BindingMode.TwoWay);
		/// <summary>
		/// This default and ImageWidth's match the 30 by 30 size the Set methods restore for logos.
		/// </summary>
		public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create("ImageHeight", typeof(int), typeof(RoundImage), 30, BindingMode.TwoWay);
		public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create("ImageWidth", typeof(int), typeof(RoundImage), 30, BindingMode.TwoWay);
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(RoundImage), Controller.Theme.SeparatorColor, BindingMode.TwoWay);

        public Color BackgroundColor
        {
			      get { return (Color)GetValue(BackgroundColorProperty); }
			      set { SetValue(BackgroundColorProperty, value); }
		}

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
        }

        public int CornerRadius
        {
			      get { return (int)GetValue(CornerRadiusProperty); }
			      set { SetValue(CornerRadiusProperty, value); }
        }

        public int ImageHeight
        {
			      get { return (int)GetValue(ImageHeightProperty); }
			      set { SetValue(ImageHeightProperty, value); }
        }

        public int ImageWidth
        {
			      get { return (int)GetValue(ImageWidthProperty); }
			      set { SetValue(ImageWidthProperty, value); }
        }

        public Color BorderColor
        {
			      get { return (Color)GetValue(BorderColorProperty); }
			      set { SetValue(BorderColorProperty, value); }
        }
        
        public RoundImage()
        {
            InitializeComponent();
            // These two values are captured right after the XAML loads, before any Set call, so
            // ResetEmblem always returns to the layout defined in the XAML.
            imageVerticalOptions = image.VerticalOptions;
            emblemVisible = frame2.IsVisible;
            frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: this));
            image.SetBinding(Image.SourceProperty, new Binding("Source", source: this));
            frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", source: this));

            frame.SetBinding(Frame.CornerRadiusProperty, new Binding("CornerRadius", source: this));
            image.SetBinding(HeightRequestProperty, new Binding("ImageHeight", source: this));
            image.SetBinding(WidthRequestProperty, new Binding("ImageWidth", source: this));
            frame.BorderColor = Controller.Theme.SeparatorColor;
            frame2.BorderColor = Controller.Theme.SeparatorColor;
            // Applies the theme once at construction; callers re-run SetColors if the theme
            // changes later.
            SetColors();
		}


        /// <summary>
        /// Each call reads the current theme, so repeated calls are harmless. In a dark theme the
        /// main image is tinted with the text color, and otherwise any tint is removed. Both frame
        /// borders take the separator color either way.
        /// </summary>
        public void SetColors()
        {
            if (Controller.Theme.IsDarkTheme)
            {
                image.TintColor = Controller.Theme.MainTextColor;
            }
            else
            {
                ClearColor();
            }
            frame.BorderColor = Controller.Theme.SeparatorColor;
            frame2.BorderColor = Controller.Theme.SeparatorColor;
        }

        private LayoutOptions imageVerticalOptions;
        private bool emblemVisible;

        /// <summary>
        /// Undoes the face layout from SetPlayer, which bottom-aligns the image and shows the
        /// emblem frame.
        /// </summary>
        private void ResetEmblem()
        {
            image.VerticalOptions = imageVerticalOptions;
            frame2.IsVisible = emblemVisible;
        }

        public void ClearColor()
        {
            image.TintColor = Color.Transparent;
        }

        public void SetTeam(LegacyTeam team)
        {
            frame.BackgroundColor = Controller.GetPrimaryColor(team);
            // The tint is cleared so a dark-theme tint from SetColors does not recolour the logo.
            image.TintColor = Color.Transparent;
            image.Source = Controller.GetTeamLogo(team, ImageSize.Medium);
            ResetEmblem();
            image.HeightRequest = 30;
            image.WidthRequest = 30;
        }

        public void SetLeague(LegacyLeague league)
        {
            frame.BackgroundColor = Color.Black;
            image.TintColor = Color.Transparent;
            image.Source = Controller.GetLeagueLogo(league, ImageSize.Medium);
            ResetEmblem();
            image.HeightRequest = 30;
            image.WidthRequest = 30;
        }

        public void SetPlayer(Athlete p)
        {
            SetPlayer(p, p.GetTeam());
        }

        public void SetPlayer(Athlete p, LegacyTeam team)
        {
            SetPlayer(p, Controller.GetPrimaryColor(team), Controller.GetTeamLogo(team, ImageSize.Medium));
        }

        public void SetPlayer(Athlete p, LegacyLeague league)
        {
            // The typed null local makes the call resolve to the LegacyTeam overload of
            // GetPrimaryColor.
            LegacyTeam dummy = null;
            SetPlayer(p, Controller.GetPrimaryColor(dummy), Controller.GetLeagueLogo(league, ImageSize.Medium));
        }

        public void SetPlayer(Athlete p, Country country)
        {
            SetPlayer(p, Controller.GetColor(country), Controller.GetFlag(country, ImageSize.Medium));
        }

        /// <summary>
        /// The image shrinks relative to its current request, so a 30 logo becomes 20 and a 45 face
        /// becomes 35, while the frame is fixed at 40. Each later Set call resets the image size,
        /// so SetSmall has to be applied again after it.
        /// </summary>
        public void SetSmall()
        {
            frame.HeightRequest = 40;
            frame.WidthRequest = 40;
            image.HeightRequest -= 10;
            image.WidthRequest -= 10;
        }

        /// <summary>
        /// A non-empty FacePath selects face mode. In that mode the face is shown at 45 by 45,
        /// aligned to the bottom, and img moves into the emblem frame with the same background
        /// colour. Otherwise img fills the main image at 30 by 30 and the emblem layout is
        /// restored.
        /// </summary>
        public void SetPlayer(Athlete p, Color color, string img)
        {
            bool large = !string.IsNullOrEmpty(p.FacePath);
            frame.BackgroundColor = color;
            image.TintColor = Color.Transparent;
            if (large)
            {
                string face = "";
                // The face is looked for under the active roster's root path first, and then in
                // the fake face pack under the documents folder. If neither applies, face stays
                // empty, but the emblem is still shown.
                if (p.FacePath != "" && System.IO.File.Exists(SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(p.GetFaceId(), true)))
                {
                    face = SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(p.Id, true);
                }
                else if (SportLeague.Instance.FakeFacePack != null && !string.IsNullOrEmpty(p.FaceId))
                {
                    face = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack/" + p.FaceId;
                }

                image.Source = face;
                image.HeightRequest = 45;
                image.WidthRequest = 45;
                image.VerticalOptions = LayoutOptions.End;
                frame2.IsVisible = true;
                frame2.BorderColor = Controller.Theme.SeparatorColor;
                frame2.BackgroundColor = color;
                image2.Source = img;
                image2.TintColor = Color.Transparent;
            }
            else
            {
                ResetEmblem();
                image.Source = img;
                image.HeightRequest = 30;
                image.WidthRequest = 30;
            }
        }

	}

	/// <summary>
	/// Carries only a text label for a clicked row.
	/// </summary>
	public class RowItemClick : IOnClick
	{
		public RowItemClick(string text)
		{
			this.Text = text;
		}

		public string Text { get; set; }
	}
}
