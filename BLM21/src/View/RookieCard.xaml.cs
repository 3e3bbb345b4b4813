using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BasketballLegacyManager.Model;
using BLM21.Enumerable;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using System.IO;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;

namespace BLM21.View
{
	[XamlFilePath("View\\RookieCard.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RookieCard : HLMPage
	{
		private LegacyRookie Rookie
		{
			get;
			set;
		}

		public RookieCard(LegacyRookie rookie) : base(true)
		{
			Rookie = rookie;
			InitializeComponent();
			Render();
			SetSeasonStats();
			SetHistory();
			LeftThumbStick = (x, y) => 
			{
				if (Math.Abs(x) >= 0.5f)
				{
					LayoutFactory.ScrollViewScrollX(Listview, stkStats, x);
				}
				else
				{
					LayoutFactory.ScrollViewScroll(sv, xLayout, y);
				}
			};
			ButtonX = () => 
			{
				SetOnWatchList(SportLeague.Instance.WatchList.Count(x => x.Id == Rookie.Id) > 0);
			};
		}
		
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private ScrollView sv;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout xLayout;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTop;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Grid gridHeader;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Image imgFlag;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Image imgFace;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Image imgWatchList;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Frame frameInfo;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblName;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblDescription;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblHeightWeight;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblScouted;

		/// <summary>
		/// Each tier pairs a caption with a 5-high bar stack, and the five tiers sit side by side.
		/// </summary>
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblTier1;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTier1;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblTier2;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTier2;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblTier3;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTier3;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblTier4;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTier4;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblTier5;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkTier5;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblInfoHelp;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Frame frameScout;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblScout;

		/// <summary>
		/// Report labels start as "???" with an "Unlock at tier N" hint. Tiers 1 to 5 gate
		/// handed/playertype, offense/defense, motivation, injury and projected overall.
		/// </summary>
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblHanded;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblHandedUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblPlayertype;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblPlayertypeUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblOffense;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblOffenseUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblDefense;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblDefenseUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblMotivation;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblMotivationUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private PotentialView potentialView;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblInjury;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblInjuryUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Renderer.Badge badgeInjury;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblProjected;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblProjectedUnlock;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Frame frameStats;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkStatsHeader;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblStatsHeader;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Image imgSeason;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout stkStats;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Frame frameHistory;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label lblHistory;

		/// <summary>
		/// Two auto-width columns with no rows.
		/// </summary>
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Grid stkHistory;

		private DataListView Listview
		{
			get;
			set;
		}

		public override void SetColors()
		{
			xLayout.BackgroundColor = Theme.ContentColor;
			stkStatsHeader.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			lblHeightWeight.TextColor = Theme.LightTextColor;
			stkTier1.BackgroundColor = Theme.DrawerSelectedColor;
			stkTier2.BackgroundColor = Theme.DrawerSelectedColor;
			stkTier3.BackgroundColor = Theme.DrawerSelectedColor;
			stkTier4.BackgroundColor = Theme.DrawerSelectedColor;
			stkTier5.BackgroundColor = Theme.DrawerSelectedColor;
			if (Rookie.Tier >= 1)
			{
				stkTier1.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			}
			if (Rookie.Tier >= 2)
			{
				stkTier2.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			}
			if (Rookie.Tier >= 3)
			{
				stkTier3.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			}
			if (Rookie.Tier >= 4)
			{
				stkTier4.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			}
			if (Rookie.Tier >= 5)
			{
				stkTier5.BackgroundColor = Controller.GetColor(Rookie.Nationality);
			}
			sv.BackgroundColor = Theme.ContentColor;
			frameInfo.BackgroundColor = Theme.ItemColor;
			frameInfo.BorderColor = Theme.SeparatorColor;
			frameScout.BackgroundColor = Theme.ItemColor;
			frameScout.BorderColor = Theme.SeparatorColor;
			lblName.TextColor = Theme.MainTextColor;
			lblDescription.TextColor = Theme.LightTextColor;
			lblScouted.TextColor = Theme.LightTextColor;
			lblTier1.TextColor = Theme.LightTextColor;
			lblTier2.TextColor = Theme.LightTextColor;
			lblTier3.TextColor = Theme.LightTextColor;
			lblTier4.TextColor = Theme.LightTextColor;
			lblTier5.TextColor = Theme.LightTextColor;
			lblInfoHelp.TextColor = Theme.LightTextColor;
			lblScout.TextColor = Theme.MainTextColor;
			lblHanded.TextColor = Theme.LightTextColor;
			lblPlayertype.TextColor = Theme.LightTextColor;
			lblOffense.TextColor = Theme.LightTextColor;
			lblDefense.TextColor = Theme.LightTextColor;
			lblMotivation.TextColor = Theme.LightTextColor;
			lblInjury.TextColor = Theme.LightTextColor;
			lblProjected.TextColor = Theme.LightTextColor;
			lblHandedUnlock.TextColor = Theme.LightTextColor;
			lblPlayertypeUnlock.TextColor = Theme.LightTextColor;
			lblOffenseUnlock.TextColor = Theme.LightTextColor;
			lblDefenseUnlock.TextColor = Theme.LightTextColor;
			lblMotivationUnlock.TextColor = Theme.LightTextColor;
			lblInjuryUnlock.TextColor = Theme.LightTextColor;
			lblProjectedUnlock.TextColor = Theme.LightTextColor;
			lblHistory.TextColor = Theme.MainTextColor;
			frameHistory.BorderColor = Theme.SeparatorColor;
			frameHistory.BackgroundColor = Theme.ItemColor;
			stkStats.BackgroundColor = Theme.ContentColor;
			frameStats.BackgroundColor = Theme.ItemColor;
			if (Rookie.FacePath != "" && File.Exists(SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Rookie.GetFaceId(), true)))
			{
				imgFace.Source = SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Rookie.GetFaceId(), true);
				imgFace.HeightRequest = 100;
				imgFace.WidthRequest = 100;
				imgFace.Aspect = Aspect.AspectFill;
			}
			else if (SportLeague.Instance.FakeFacePack != null && !string.IsNullOrEmpty(Rookie.FaceId))
			{
				imgFace.Source = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack/" + Rookie.FaceId;
				imgFace.HeightRequest = 100;
				imgFace.WidthRequest = 100;
				imgFace.Aspect = Aspect.AspectFill;
			}
		}

		public override void SetText()
		{
			Title = Rookie.FirstName + " " + Rookie.LastName;
			Controller.SetTitle(Title);
			lblName.Text = Rookie.FirstName + " " + Rookie.LastName;
			if (Rookie.DraftEligibility >= SportLeague.Instance.Year)
			{
				lblDescription.Text = Rookie.GetShortPositionString() + " | Age: " + Rookie.Age + " | Draft: " + (Rookie.DraftEligibility + 1) + " | Projection: " + Rookie.DraftClass;
			}
			else
			{
				lblDescription.Text = Rookie.GetShortPositionString() + " | Age: " + Rookie.Age;
			}
			lblHeightWeight.Text = "Height: " + Rookie.GetHeight(SportLeague.Instance.GameConfig.ImperialSystem) + " | Weight: " + Rookie.GetWeight(SportLeague.Instance.GameConfig.ImperialSystem);
			string text = GetScoutName();
			if (text != "")
			{
				lblScouted.Text = "Scouted by " + text;
			}
			Rookie rookie = Rookie as Rookie;
			if (rookie.VisibleHandeness > -1)
			{
				lblHanded.Text = "Handed: " + ((rookie.Handed == Handed.Left) ? "Left" : "Right");
				lblHandedUnlock.IsVisible = false;
			}
			if (rookie.VisiblePlayerType > -1)
			{
				lblPlayertype.Text = "Playertype: " + rookie.PlayerType;
				lblPlayertypeUnlock.IsVisible = false;
			}
			if (rookie.VisibleInjury > -1)
			{
				lblInjuryUnlock.IsVisible = false;
			}
			lblOffense.Text = "Offense: " + ((rookie.VisibleOffense == -1) ? "???" : ((Rookie.Tier < 4) ? (rookie.OffenseRange + "-" + (rookie.OffenseRange + 10)) : rookie.Offense.ToString()));
			lblOffenseUnlock.Text = ((Rookie.Tier < 4 && Rookie.Tier >= 2) ? "Unlock precise stats at tier 4" : "Unlock at tier 2");
			lblDefense.Text = "Defense: " + ((rookie.VisibleDefense == -1) ? "???" : ((Rookie.Tier < 4) ? (rookie.DefenseRange + "-" + (rookie.DefenseRange + 10)) : rookie.Defense.ToString()));
			lblDefenseUnlock.Text = ((Rookie.Tier < 4 && Rookie.Tier >= 2) ? "Unlock precise stats at tier 4" : "Unlock at tier 2");
			if (Rookie.Tier >= 4)
			{
				lblOffenseUnlock.IsVisible = false;
				lblDefenseUnlock.IsVisible = false;
			}
			if (Rookie.Tier >= 5)
			{
				lblProjectedUnlock.IsVisible = false;
				lblProjected.Text = "Projected Overall: " + Rookie.ProjectedOverall;
			}
			if (rookie.VisibleMotivation == -1)
			{
				potentialView.IsVisible = false;
			}
			else
			{
				potentialView.SetPotential(Potential.S, Rookie.Motivation);
				potentialView.SetShort();
				potentialView.SetSmall();
				lblMotivationUnlock.IsVisible = false;
			}
			if (rookie.VisibleInjury == -1)
			{
				badgeInjury.Text = "???";
				badgeInjury.TextColor = Theme.LightTextColor;
				badgeInjury.BackgroundColor = Theme.ItemColor;
			}
			else
			{
				badgeInjury.Text = ((Motivation)((int)Math.Floor(Rookie.Health) + 1)).ToString();
				badgeInjury.TextColor = Color.White;
				badgeInjury.BackgroundColor = Controller.GetColor((Motivation)((int)Math.Floor(Rookie.Health) + 1));
			}
		}

		private string GetScoutName()
		{
			string result = "";
			foreach (LegacyScout item in UserTeam.ScoutList)
			{
				foreach (int prospect in item.Prospect)
				{
					if (prospect == Rookie.Id)
					{
						result = item.FullName;
						break;
					}
				}
				if (result != "")
				{
					break;
				}
			}
			return result;
		}

		public override void SetImages()
		{
			imgFlag.Source = Controller.GetFlag(Rookie.Nationality, ImageSize.Large);
			imgWatchList.Source = ((SportLeague.Instance.WatchList.Count((Athlete x) => x.Id == Rookie.Id) > 0) ? "icstarw2x.png" : "icstarwo2x.png");
		}

		public override void SetGestures()
		{
			TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				SetOnWatchList(SportLeague.Instance.WatchList.Count((Athlete x) => x.Id == Rookie.Id) > 0);
			};
			gridHeader.GestureRecognizers.Add(tapGestureRecognizer);
		}

		public override void SetToolbar()
		{
		}

		private void SetOnWatchList(bool on)
		{
			if (on)
			{
				imgWatchList.Source = "icstarwo2x.png";
				SportLeague.Instance.WatchList.Remove(Rookie);
				PopupNavigation.Instance.PushAsync(new Notifications.Notification(Rookie.ShortName + " removed from watchlist", NotificationType.Success));
			}
			else
			{
				imgWatchList.Source = "icstarw2x.png";
				SportLeague.Instance.WatchList.Add(Rookie);
				PopupNavigation.Instance.PushAsync(new Notifications.Notification(Rookie.ShortName + " added to watchlist", NotificationType.Success));
			}
		}

		protected override void OnDisappearing()
		{
			Controller.SetToolbarColor();
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			Controller.SetToolbarColor(Controller.GetColor(Rookie.Nationality));
			base.OnAppearing();
		}

		private void SetSeasonStats()
		{
			List<string[]> rows = new List<string[]>();
			List<string[]> images = new List<string[]>();
			List<int> ids = new List<int>();
			string[] titles = LayoutFactory.AddRange(new string[3]
			{
				"",
				"YEAR",
				"TEAM"
			}, LayoutFactory.GetPlayerStatsHeader());
			List<FontAttributes[]> fontAttributes = new List<FontAttributes[]>();
			List<BasketballLegacyManager.Model.PlayerStats> seasonStats = (from x in Rookie.CareerStats.Where((LegacyStats x) => x.Type != StatType.Playoffs)
				where x is BasketballLegacyManager.Model.PlayerStats
				select x as BasketballLegacyManager.Model.PlayerStats).ToList();
			foreach (BasketballLegacyManager.Model.PlayerStats item in seasonStats)
			{
				Team team = SportLeague.Instance.GetTeam(item.Team) as Team;
				if (team != null)
				{
					string teamCity = team.ShortCity;
					string competition = "";
					string leagueLogo = "";
					if (item.Type == StatType.Cup)
					{
						competition = "WC";
						leagueLogo = "";
					}
					else if (item.Type == StatType.ROTW)
					{
						competition = "WJ";
						leagueLogo = "";
					}
					else
					{
						leagueLogo = Controller.GetLeagueLogo(SportLeague.Instance.Leagues.First((LegacyLeague x) => x.LeagueId == team.LeagueId), ImageSize.Small, false);
					}
					string season = item.Season + "/" + (item.Season + 1);
					rows.Add(LayoutFactory.AddRange(new string[3]
					{
						"",
						season[2] + season[3].ToString() + "/" + season[7] + season[8] + " " + competition,
						teamCity
					}, LayoutFactory.GetPlayerStatsStats(item, true)));
					images.Add(LayoutFactory.AddRange(new string[3]
					{
						"",
						leagueLogo,
						Controller.GetTeamLogo(team, ImageSize.Small, false)
					}, LayoutFactory.GetPlayerStatsImages()));
					FontAttributes[] rowFont = LayoutFactory.GenerateFontAttributeArray(titles.Length, (item.Season == SportLeague.Instance.Year) ? FontAttributes.Bold : FontAttributes.None);
					fontAttributes.Add(rowFont);
				}
			}
			BasketballLegacyManager.Model.PlayerStats playerStats = new BasketballLegacyManager.Model.PlayerStats(LeagueId.Finland, 0, StatType.Regular, 0, 0);
			if (seasonStats.Count > 0)
			{
				playerStats = seasonStats[0];
				for (int i = 1; i < seasonStats.Count; i++)
				{
					playerStats = playerStats.Add(seasonStats[i]) as BasketballLegacyManager.Model.PlayerStats;
				}
			}
			rows.Add(LayoutFactory.AddRange(new string[3]
			{
				"",
				"TOTAL",
				"   "
			}, LayoutFactory.GetPlayerStatsStats(playerStats, true)));
			images.Add(LayoutFactory.AddRange(new string[3]
			{
				"",
				"",
				""
			}, LayoutFactory.GetPlayerStatsImages()));
			fontAttributes.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, FontAttributes.None));
			Listview = new DataListView(rows, titles, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
			Listview.Width = LayoutFactory.AddRange(new int[3]
			{
				0,
				Controller.GetListWidth(ListWidth.Six),
				Controller.GetListWidth(ListWidth.Six)
			}, LayoutFactory.GetPlayerStatsWidth());
			Listview.TextAlignment = LayoutFactory.AddRange(new TextAlignment[3], LayoutFactory.GetPlayerStatsTextAlignment());
			Listview.AddImages(images);
			Listview.SetInformations(LayoutFactory.AddRange(new string[3]
			{
				"Rank",
				"Name",
				"Team"
			}, LayoutFactory.GetPlayerStatsAbbreviations()));
			Listview.FontAttributes = fontAttributes;
			Listview.SetIsBounceEnabled(false);
			Listview.InputTransparent = true;
			Listview.SetId(ids);
			Listview.Build();
			Listview.ListViewVerticalOptions = LayoutOptions.FillAndExpand;
			stkStats.Children.Clear();
			stkStats.Children.Add(Listview);
		}
	}
}
