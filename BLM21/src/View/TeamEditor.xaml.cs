/*
 * Builds a page that either creates a new team or edits an existing one, keeping team and jersey
 * colors, text fields and retired numbers in its own properties until they are saved. The first
 * constructor seeds random team and jersey colors and blank text values. The second reads all
 * values from the given team, using Copy() on its jersey and on each retired number. Both
 * constructors fill this state before calling InitializeComponent and Render, then call
 * Constructor and SetGameController. SetGameController maps the thumbstick, the shoulder buttons
 * and a grid of focusable rows onto the page's controls.
 */
using BasketballLegacyManager;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using FFImageLoading.Forms;
using LegacyCore.Model;
using LegacyCore.Utils;
using Plugin.FilePicker;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace BLM21.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TeamEditor : HLMPage
	{
		#region Resources

		/// <summary>
		/// Inclusive bounds for the jersey model; Next excludes its upper bound, so the constructor
		/// adds 1 to get models 1 through 32.
		/// </summary>
		private const int MAX_JERSEY_MODEL = 32;
		private const int MIN_JERSEY_MODEL = 1;

		/// <summary>
		/// Seven slots, filled by the edit constructor with city, short city, name, the three team
		/// colors in upper-case text and the custom-logo flag as text; a new team gets seven empty
		/// strings.
		/// </summary>
		private string[] StringArray { set; get; }
		/// <summary>
		/// Eight slots: the five jersey colors and the two stroke colors as upper-case hex, then
		/// the model number as text.
		/// </summary>
		private string[] JerseyArray { set; get; }
		private Action OnTeamCreated { set; get; }

		private LegacyTeam Team { set; get; }
		private bool Edit { set; get; }
		private Color PrimaryColor { set; get; }
		private Color SecondaryColor { set; get; }
		private Color ComplementaryColor { set; get; }
		private string LogoPath { set; get; }


		private Color JerseyColorOne { set; get; }
		private Color JerseyColorTwo { set; get; }
		private Color JerseyColorThree { set; get; }
		private Color JerseyColorName { set; get; }
		private Color JerseyColorNumber { set; get; }
		private Color JerseyNameStroke { set; get; }
		private Color JerseyNumberStroke { set; get; }
		private int JerseyModel { set; get; }


		private LegacyJersey Jersey { set; get; }
		/// <summary>
		/// Working list of retired numbers; the edit constructor fills it with copies from the
		/// team.
		/// </summary>
		private List<LegacyRetiredNumber> numbers { set; get; }

		bool IsFromGame { set; get; }
		bool HasCustomLogo { set; get; }
		bool IsLogoUpdated { set; get; }

		#endregion

		#region Constructors

		public TeamEditor(Action onTeamCreated) : base(true)
		{
			StringArray = new string[] { "", "", "", "", "", "", "" };
			JerseyArray = new string[] { "", "", "", "", "", "", "", "" };
			Edit = false;
			OnTeamCreated = onTeamCreated;


			#region Random color

			// Each channel comes from Next(0, 256), so it falls in 0..255; nine draws give three
			// independent random colors.
			PrimaryColor = Color.FromRgb(SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256));
			SecondaryColor = Color.FromRgb(SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256));
			ComplementaryColor = Color.FromRgb(SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256), SportLeague.Instance.Generator.Next(0, 256));


			JerseyColorOne = PrimaryColor;
			JerseyColorTwo = SecondaryColor;
			JerseyColorThree = ComplementaryColor;
			JerseyColorName = Color.White;
			JerseyColorNumber = Color.White;
			// Transparent strokes match HasNameStroke and HasNumberStroke being false on the new
			// jersey below.
			JerseyNameStroke = Color.Transparent;
			JerseyNumberStroke = Color.Transparent;
			// Next(1, 33) yields a model from 1 to 32.
			JerseyModel = SportLeague.Instance.Generator.Next(MIN_JERSEY_MODEL, MAX_JERSEY_MODEL + 1);

			// The jersey gets id -1 and the random model and colors, each converted with
			// ColorToIntArray.
			Jersey = new LegacyJersey(-1, JerseyModel, ColorToIntArray(JerseyColorOne), ColorToIntArray(JerseyColorTwo), ColorToIntArray(JerseyColorThree));
			Jersey.NameColor = ColorToIntArray(JerseyColorName);
			Jersey.NumberColor = ColorToIntArray(JerseyColorNumber);
			Jersey.HasNameStroke = false;
			Jersey.HasNumberStroke = false;





			#endregion

			numbers = new List<LegacyRetiredNumber>();

			InitializeComponent();
			Render();

			#region Fix view stack height

			// The plus image is shown only for a new team, which has no logo yet.
			stkImagePlus.IsVisible = true;

			#endregion

			Constructor();
			SetGameController();
		}

		public TeamEditor(LegacyTeam team, Action onTeamCreated, bool isFromGame = false) : base(true)
		{
			OnTeamCreated = onTeamCreated;
			IsFromGame = isFromGame;
			Edit = true;
			Team = team;

			OnTeamCreated = onTeamCreated;

			PrimaryColor = Controller.GetPrimaryColor(team);
			SecondaryColor = Controller.GetSecondaryColor(team);
			ComplementaryColor = Controller.GetComplementaryColor(team);
			LogoPath = Controller.GetTeamLogo(team, ImageSize.Medium, false);
            // A custom logo counts as present only when the roster's path for this LogoId points
            // to an existing file.
            HasCustomLogo = File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(team.LogoId));

            // A name made of a single space is stored and shown as an empty string.
            StringArray = new string[] { team.City, team.ShortCity, team.Name == " " ? "" : team.Name, team.PrimaryColor.ToUpper(), team.SecondaryColor.ToUpper(), team.ComplementaryColor.ToUpper(), HasCustomLogo.ToString() };

			// A team without a jersey leaves Jersey null, and the jersey sections are hidden after
			// Constructor runs.
			if (team.Jersey == null)
				Jersey = null;
			else
			{
				JerseyColorOne = Color.FromRgb(team.Jersey.ColorOne[0], team.Jersey.ColorOne[1], team.Jersey.ColorOne[2]);
				JerseyColorTwo = Color.FromRgb(team.Jersey.ColorTwo[0], team.Jersey.ColorTwo[1], team.Jersey.ColorTwo[2]);
				JerseyColorThree = Color.FromRgb(team.Jersey.ColorThree[0], team.Jersey.ColorThree[1], team.Jersey.ColorThree[2]);
				JerseyColorName = Color.FromRgb(team.Jersey.NameColor[0], team.Jersey.NameColor[1], team.Jersey.NameColor[2]);
				JerseyColorNumber = Color.FromRgb(team.Jersey.NumberColor[0], team.Jersey.NumberColor[1], team.Jersey.NumberColor[2]);
				// Stroke colors are read only when the matching flag is set; otherwise the stroke
				// stays transparent.
				JerseyNameStroke = team.Jersey.HasNameStroke ? Color.FromRgb(team.Jersey.NameStrokeColor[0], team.Jersey.NameStrokeColor[1], team.Jersey.NameStrokeColor[2]) : Color.Transparent;
				JerseyNumberStroke = team.Jersey.HasNumberStroke ? Color.FromRgb(team.Jersey.NumberStrokeColor[0], team.Jersey.NumberStrokeColor[1], team.Jersey.NumberStrokeColor[2]) : Color.Transparent;
				JerseyModel = team.Jersey.Model;

				Jersey = team.Jersey.Copy();
			}

			JerseyArray = new string[] {Controller.GetHexString(JerseyColorOne).ToUpper(), Controller.GetHexString(JerseyColorTwo).ToUpper(), Controller.GetHexString(JerseyColorThree).ToUpper(),
			Controller.GetHexString(JerseyColorName).ToUpper(), Controller.GetHexString(JerseyColorNumber).ToUpper(), Controller.GetHexString(JerseyNameStroke).ToUpper(), Controller.GetHexString(JerseyNumberStroke).ToUpper(), JerseyModel.ToString()};

			// Each retired number is copied into the working list instead of sharing the team's
			// list.
			numbers = new List<LegacyRetiredNumber>();
			foreach (LegacyRetiredNumber d in team.RetiredNumbers)
				numbers.Add(d.Copy());


			InitializeComponent();
			Render(); 
			tfCity.Text = team.City;
			tfAbreviation.Text = team.ShortCity;
			tfName.Text = (team.Name == " " ? "" : team.Name);
			btnCreate.Text = "UPDATE";
			btnCreate.Margin = new Thickness(0, 5, 0, Controller.App.BottomMargin);
			teamLogo.IsVisible = true;
			SetLogo(Team);

            // The label stays hidden unless the block below finds an affiliate.
            lblAffiliation.IsVisible = false;
			if (team.LeagueId != LeagueId.Custom)
			{
                // && binds before ||, so the affiliate is looked up when not opened from the game,
                // or when opened from the game with minor leagues enabled.
                if (IsFromGame && SportLeague.Instance.GameConfig.MinorLeague || !IsFromGame)
                {
                    LegacyTeam t = team.GetAffiliate();
                    if (t != null)
                    {
                        lblAffiliation.IsVisible = true;
                        // For a major team the label reads "Minor team " followed by the
                        // affiliate's CityName, and the reverse for a minor team.
                        lblAffiliation.Text = (Team.IsMinor ? "Major team" : "Minor team") + " " + t.CityName;
                    }
                }
			}

			Constructor();
			if (Jersey == null)
			{
				stkJersey.IsVisible = false;
				blockJersey.IsVisible = false;
			}

            // Draft details and retired numbers are hidden when opened from the game or for a team
            // in the default league.
            if (IsFromGame || team.LeagueId == LeagueId.Default)
            {
                lblDraftInformation.IsVisible = false;


                stkRetiredContainer.IsVisible = false;
            }

            SetGameController();
		}

        #endregion

		#region Game controller

		private void SetGameController()
        {
			// Only the stick's vertical value is passed on, to scroll the page's scroll view.
			LeftThumbStick = new Action<float, float>((x, y) =>
			{
				LayoutFactory.ScrollViewScroll(sv, xLayout, y);
			});

			// The left shoulder acts as the left jersey arrow and the right shoulder as the right
			// one.
			Shoulder = new Action<bool>((left) =>
			{
				if (left)
					btnJerseyLeft.OnClick();
				else
					btnJerseyRight.OnClick();
			});


			GameControllerArray.ScrollView = sv;
			// The current focus position is saved before the rows are cleared, so SetActive can
			// restore it at the end.
			var column = GameControllerArray.X;
			var row = GameControllerArray.Y;
			GameControllerArray.ClearRows();


			// The first two callbacks set and clear the highlight on the image selector, and the
			// third runs ImageClick; the fourth does nothing.
			var fgFrame = new GenericGameController(() =>
			{
				stkImageSelector.BackgroundColor = Theme.DrawerSelectedColor;
			}, () =>
			{
				stkImageSelector.BackgroundColor = Color.Transparent;
			}, () =>
			{
				ImageClick();
			}, () => { });

			// Rows are added in page order from top to bottom; controls in the same list share one
			// row.
			GameControllerArray.AddRow(new List<IGameController> { fgFrame });
			GameControllerArray.AddRow(new List<IGameController> { tfCity });
			GameControllerArray.AddRow(new List<IGameController> { tfAbreviation });
			GameControllerArray.AddRow(new List<IGameController> { tfName });
			GameControllerArray.AddRow(new List<IGameController> { framePrimaryColor, frameSecondaryColor, frameComplementaryColor });
			GameControllerArray.AddRow(new List<IGameController> { btnCopyTeam });
			GameControllerArray.AddRow(new List<IGameController> { frameJerseyColorOne, frameJerseyColorTwo, frameJerseyColorThree });
			GameControllerArray.AddRow(new List<IGameController> { frameJerseyColorName, frameJerseyColorNameStroke });
			GameControllerArray.AddRow(new List<IGameController> { frameJerseyColorNumber, frameJerseyColorNumberStroke });

			// The retired-number button gets a row only when the page is not opened from the game,
			// matching the hidden retired section.
			if (!IsFromGame)
				GameControllerArray.AddRow(new List<IGameController> { btnAddRetired });
			GameControllerArray.AddRow(new List<IGameController> { btnCreate });
			GameControllerArray.SetActive(column, row);
		}
        #endregion

	}
}
