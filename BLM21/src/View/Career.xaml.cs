/*
 * Builds the manager's career page: name, current team logo, overall record, a season-by-season
 * history table, trophy counts, and a way to switch teams. The constructor runs Render and then
 * Constructor, which fills the labels and picker and calls SetStats and SetAwards. The change-team
 * button enables and focuses the picker. When the picker loses focus with a selection, the handler
 * finds the chosen team by rebuilding the same filtered, city-sorted list. It then changes team,
 * pushes an Office page and runs Constructor again to refresh this page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Control;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using Device = Xamarin.Forms.Device;
using BLM21.Visual;
using BLM21.Enumerable;
using BLM21.Renderer;

namespace BLM21.View
{
    public partial class Career : HLMPage
    {
        public Career() : base(true)
        {   
            InitializeComponent();

            Render();
            // Constructor also runs again after a team change, so it reassigns each value rather
            // than adding to what is there.
            Constructor();
        }

        private void Constructor()
        {
            frameHistory.BorderColor = Theme.SeparatorColor;
            frameHistory.BackgroundColor = Theme.ItemColor;
            stkHistoryHeader.BackgroundColor = Controller.GetSecondaryColor(UserTeam);
            TeamStats teamStat = (TeamStats)SportLeague.Instance.Manager.GetCareerStat();

            lblDescription.Text = "Record: " + teamStat.GetString();

            // The picker lists every team except the user's, sorted by CityName. Picker_Unfocused1
            // maps SelectedIndex back through the same filter and order, so the two must stay in
            // step.
            List<string> teamList = new List<string>();
            foreach (LegacyTeam team in SportLeague.Instance.TeamList.OrderBy(x => x.CityName))
            {
                if (team.Id != SportLeague.Instance.USERTEAM)
                {
                    teamList.Add(team.CityName);
                }
            }
            picker.ItemsSource = teamList;

            lblName.Text = SportLeague.Instance.Manager.FullName;
            imgCountry.Source = Controller.GetTeamLogo(SportLeague.Instance.UserTeam, ImageSize.Small, false);
            btnChangeTeam.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            btnChangeTeam.TextColor = Controller.GetTextColor(btnChangeTeam.BackgroundColor);

            // Switching teams is hidden while a challenge is active.
            if (SportLeague.Instance.Challenge != null)
            {
                btnChangeTeam.IsVisible = false;
            }

            SetStats();
            SetAwards();

        }
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            lblName.TextColor = Theme.MainTextColor;
            frameInfo.BackgroundColor = Theme.ItemColor;
            frameAwards.BackgroundColor = Theme.ItemColor;
            frameAwards.BorderColor = Theme.SeparatorColor;
            lblAwards.TextColor = Theme.MainTextColor;
            frameInfo.BorderColor = Theme.SeparatorColor;
            lblLegacy.TextColor = Theme.MainTextColor;
            descLegacy.TextColor = Theme.MainTextColor;
            lblPresident.TextColor = Theme.MainTextColor;
            descPresident.TextColor = Theme.MainTextColor;
            lblMinor.TextColor = Theme.MainTextColor;
            descMinor.TextColor = Theme.MainTextColor;
            lblDescription.TextColor = Theme.LightTextColor;
        }
        private void SetAwards()
        {
            // Trophies are matched to the legacy championship by ShortDesc, not by reference, so
            // every trophy with that ShortDesc is counted.
            lblLegacy.Text = SportLeague.Instance.Manager.Trophies.Count(x => x.ShortDesc == (SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager).LegacyChampion.ShortDesc).ToString();
            descLegacy.Text = (SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager).LegacyChampion.Name;

            // With minor leagues off, the minor row is hidden and the early return skips the minor
            // trophy count.
            if (!SportLeague.Instance.GameConfig.MinorLeague)
            {
                stkMinor.IsVisible = false;
                return;
            }

            lblMinor.Text = SportLeague.Instance.Manager.Trophies.Count(x => x.ShortDesc == (SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager).MinorLegacyChampion.ShortDesc).ToString();
            descMinor.Text = (SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager).MinorLegacyChampion.Name;
        }
        public override void SetText()
        {
            Title = "Career";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {

        }

        public override void SetGestures()
        {

        }

        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();

            btnChangeTeam.Clicked += (s, e) =>
            {
                // Enabling and focusing the picker is dispatched to the main thread.
                Device.BeginInvokeOnMainThread(() => 
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };

            picker.Unfocused += Picker_Unfocused1;
        }

        private void Picker_Unfocused1(object sender, FocusEventArgs e)
        {
            int index = picker.SelectedIndex;

            // SelectedIndex is -1 when nothing was chosen, so closing the picker without a pick
            // changes nothing.
            if (index >= 0)
            {
                List<LegacyTeam> teamList = SportLeague.Instance.TeamList.Where(x => x.Id != SportLeague.Instance.USERTEAM).OrderBy(x => x.CityName).ToList();

                Controller.ChangeTeam(teamList[index]);
                Controller.ForcePush(new Office(null), true);
                // Rerunning Constructor refreshes colors, logo and picker for the new team, so the
                // old team now appears in the list.
                Constructor();

            }
        }
        public override void SetToolbar()
        {
           
        }

        private void SetStats()
        {
            List<string[]> dataList = new List<string[]>();
            List<string[]> imageList = new List<string[]>();
            List<LegacyStats> statList = SportLeague.Instance.Manager.TeamStats.OrderBy(x => x.Season).ToList();
            string[] header = new string[] { "YEAR", "TEAM", "W", "L" };
            int count = 0;

            // Each LegacyStats is cast to TeamStats; an element of another type throws
            // InvalidCastException.
            foreach (TeamStats stat in statList)
            {
                LegacyTeam team = SportLeague.Instance.GetTeam(stat.Team);
                // A row's year span ends at the next stint's season, not season + 1. For example,
                // seasons 2010 and 2013 with a current year of 2015 give " 2010/2013" and "
                // 2013/2016".
                int nextYear = count + 1 < statList.Count ? statList[count + 1].Season : SportLeague.Instance.Year + 1;
                dataList.Add(new string[] { " " + stat.Season.ToString() + "/" + nextYear.ToString(), team.ShortCity, stat.Win.ToString(), stat.Loss.ToString() });
                // Image rows run parallel to the data columns, and only the TEAM column gets a
                // logo.
                imageList.Add(new string[]{"",
                                           Controller.GetTeamLogo(team, ImageSize.Small, false),
                                           "",
                                           ""});
                count++;
            }

            DataListView lst = new DataListView(dataList, 
                                       header, 
                                       Theme.RowColor, 
                                       Theme.AlternateRowColor, 
                                       ListViewCachingStrategy.RecycleElement);
            // Widths and alignments follow the header order YEAR, TEAM, W, L.
            lst.Width = new int[] { 60, 40, 40, 40 };
            lst.SetIsBounceEnabled(false);
            lst.TextAlignment = new TextAlignment[] { TextAlignment.Start,
                                                      TextAlignment.Start,
                                                      TextAlignment.Center,
                                                      TextAlignment.Center };

            lst.AddImages(imageList);
            lst.Build();
            // Clearing first keeps a rerun of Constructor from stacking a second table.
            stkHistory.Children.Clear();
            stkHistory.Children.Add(lst);
        }


    }
}
