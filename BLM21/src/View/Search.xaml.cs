/*
 * Builds a player search form of drop-downs, each with "None" at index 0 meaning no filter, and
 * turns the choices into one call to SportLeague.Instance.Search. Numeric filters come in min/max
 * pairs whose lists depend on each other: choosing a min rebuilds the max list to start at that
 * value, and choosing a max rebuilds the min list to end at it. The Get* helpers turn a selected
 * index back into a value using the partner's current bound. An index therefore only has meaning
 * against the list it was built with, so the handlers reselect by text after a rebuild. Results
 * open a SearchList page, and an empty result shows an error notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : Visual.HLMPage
    {
        /// <summary>
        /// GetPosition resets this to false each time it runs.
        /// </summary>
        private bool PositionForwards { get; set; }
        
        /// <summary>
        /// Passes true to the base page. All drop-downs are built before SetGameController
        /// registers them for navigation.
        /// </summary>
        public Search() : base(true)
        {
            InitializeComponent();
            Render();
            
            // Both buttons take the team's primary colour against the content background, and the
            // text colour is derived from that button colour. Build is called only after colour,
            // text colour and click handler are assigned.
            btnClear.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnClear.TextColor = Controller.GetTextColor(btnClear.BackgroundColor);
            btnClear.OnClick = BtnClear_Clicked;
            btnClear.Build();
            btnSearch.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnSearch.TextColor = Controller.GetTextColor(btnSearch.BackgroundColor);
            btnSearch.OnClick = BtnSearch_Clicked;
            btnSearch.Build();
            
            // Every list starts with this entry at index 0, and each getter reads index 0 or below
            // as no filter.
            var none = "None";
            // Order matters: GetPosition maps indices back in this exact order, so SHOOTING_GUARD
            // is 1 and SMALL_FORWARD is 5.
            var listPosition = new List<string>
            {
                none, Position.SHOOTING_GUARD.GetString(), Position.POINT_GUARD.GetString(), 
                Position.CENTER.GetString(), Position.POWER_FORWARD.GetString(), Position.SMALL_FORWARD.GetString()
            };
            
            // Names are added in the enum list's order. GetPotential maps by index, so indices 1
            // to 8 must line up with the values it returns.
            var potentialList = Enum<Potential>.ToList();
            var listPotential = new List<string> { none };
            foreach (var elem in potentialList)
            {
                listPotential.Add(elem.GetString());
            }
            
            // Uses ToString rather than GetString. GetMotivation maps indices 1 to 6 back in this
            // same order.
            var listMotivation = new List<string>
            {
                none,
                Motivation.DIVA.ToString(),
                Motivation.EGOIST.ToString(),
                Motivation.ENIGMATIC.ToString(),
                Motivation.MERCENARY.ToString(),
                Motivation.PROFESSIONAL.ToString(),
                Motivation.TEAMPLAYER.ToString(),
            };
            
            // GetPlayerType maps indices 1 to 3 back in this order.
            var listPlayerType = new List<string>
            {
                none,
                PlayerType.VETERAN.GetString(),
                PlayerType.NORMAL.GetString(),
                PlayerType.CHAMPION.GetString()
            };
            
            // Text only; GetInjuryResistance turns the index into a grade.
            var listInjuryResistance = new List<string>
            {
                none, "High", "Medium", "Low"
            };
            
            var listCountry = new List<string>();
            foreach (var elem in LegacyCore.Utils.Enum<Country>.ToList())
            {
                listCountry.Add(elem.GetFullName());    
            }
            // Sorting first and inserting afterwards keeps None at index 0, whatever the names
            // sort to.
            listCountry = listCountry.OrderBy(x => x).ToList();
            listCountry.Insert(0, none);
            
            // Country needs no reaction to a selection, so no handler is passed.
            BuildDropDown(listCountry, null, ddCountry, "Nationality");
            BuildDropDown(listPosition, PositionIndexChanged, ddPosition, "Position");
            BuildDropDown(listPlayerType, PlayerTypeIndexChanged, ddPlayerType, "Player Type");
            BuildDropDown(listPotential, PotentialIndexChanged, ddPotential, "Potential");
            BuildDropDown(listMotivation, MotivationIndexChanged, ddMotivation, "Motivation");
            BuildDropDown(listInjuryResistance, MotivationIndexChanged, ddInjuryResistance, "Injury Resistance");
            // GetAgeMinList reads ddAgeMax, which is only built on the next line. If that index is
            // 0 or below at this point, the min list spans the full 18 to 50 range.
            BuildDropDown(GetAgeMinList(), AgeMinIndexChanged, ddAgeMin,"Age Min");
            BuildDropDown(GetAgeMaxList(), AgeMaxIndexChanged, ddAgeMax,"Age Max");
            BuildDropDown(GetOvrMinList(0), OvrMinIndexChanged, ddOvrMin,"Overall Min");
            BuildDropDown(GetOvrMaxList(0), OvrMaxIndexChanged, ddOvrMax,"Overall Max");
            BuildDropDown(GetOvrMinList(1), OffMinIndexChanged, ddOffMin,"Offense Min");
            BuildDropDown(GetOvrMaxList(1), OffMaxIndexChanged, ddOffMax,"Offense Max");
            BuildDropDown(GetOvrMinList(2), DefMinIndexChanged, ddDefMin, "Defense Min");
            BuildDropDown(GetOvrMaxList(2), DefMaxIndexChanged, ddDefMax, "Defense Max");
            BuildDropDown(GetSalMinList(), SalMinIndexChanged, ddSalMin,"Salary Min");
            BuildDropDown(GetSalMaxList(), SalMaxIndexChanged, ddSalMax,"Salary Max");
            BuildDropDown(GetLgtMinList(), LgtMinIndexChanged, ddLgtMin,"Lenght Min");
            BuildDropDown(GetLgtMaxList(), LgtMaxIndexChanged, ddLgtMax,"Lenght Max");
            
            // Hidden here, yet it stays in the navigation grid and is reset by Clear.
            ddPlayerType.IsVisible = false;

            SetGameController();
            
            // Extends only the search button's bottom margin by the app's bottom margin; the other
            // sides keep their values.
            btnSearch.Margin = new Thickness(btnSearch.Margin.Left, btnSearch.Margin.Top, btnSearch.Margin.Right,  btnSearch.Margin.Bottom + Controller.App.BottomMargin);
        }

        /// <summary>
        /// Lays the controls out as rows for controller navigation, one row per line of the form.
        /// Each min/max pair shares one row, so the two drop-downs are neighbours.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ScrollView = sv;

            GameControllerArray.AddRow(new List<IGameController> { btnClear });
            GameControllerArray.AddRow(new List<IGameController> { ddCountry });
            GameControllerArray.AddRow(new List<IGameController> { ddPosition });
            GameControllerArray.AddRow(new List<IGameController> { ddPlayerType });
            GameControllerArray.AddRow(new List<IGameController> { ddPotential });
            GameControllerArray.AddRow(new List<IGameController> { ddMotivation });
            GameControllerArray.AddRow(new List<IGameController> { ddInjuryResistance });
            GameControllerArray.AddRow(new List<IGameController> { ddAgeMin , ddAgeMax });
            GameControllerArray.AddRow(new List<IGameController> { ddOvrMin , ddOvrMax });
            GameControllerArray.AddRow(new List<IGameController> { ddOffMin , ddOffMax });
            GameControllerArray.AddRow(new List<IGameController> { ddDefMin , ddDefMax });
            GameControllerArray.AddRow(new List<IGameController> { ddSalMin , ddSalMax });
            GameControllerArray.AddRow(new List<IGameController> { ddLgtMin , ddLgtMax });
            GameControllerArray.AddRow(new List<IGameController> { btnSearch });

            // Focus starts on Position, not on the Clear button in the first row.
            GameControllerArray.SetActive(ddPosition);

            // Only the vertical stick value is used, to scroll sv within xLayout; x is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
        }

        /// <summary>
        /// Collects every filter, turns the defaults that mean no filter into zeros, runs one
        /// search, then navigates or notifies.
        /// </summary>
        private void BtnSearch_Clicked()
        {
            var position = GetPosition();

            // GetMinOvr returns 75 when nothing is chosen, because the lists start there. The
            // checks below replace that with 0, so an unset minimum adds no lower bound. Maximums
            // keep their default of 99.
            var ovr = GetMinOvr(0);
            var off = GetMinOvr(1);
            var def = GetMinOvr(2);
            if (ddOvrMin.SelectedIndex <= 0) 
                ovr = 0;
            if (ddOffMin.SelectedIndex <= 0) 
                off = 0;
            if (ddDefMin.SelectedIndex <= 0) 
                def = 0;
            // GetMinSal is the min drop-down's index, and the min list holds index × 500000 at
            // each index. So index 2 gives 1,000,000, the value shown.
            var sm = GetMinSal() == 0 ? 0 : GetMinSal() * 500000;
            // GetMaxSal adds the min multiplier to the max index, and the max list starts at that
            // multiplier, so the index is one step too high; the -1 corrects it. Example: min
            // index 2 and max index 1 give GetMaxSal 3, so sx = 2 * 500000 = 1,000,000, which is
            // the first max entry. With no max chosen, 0 leaves the salary unbounded above.
            var sx = ddSalMax.SelectedIndex <= 0 ? 0 : (GetMaxSal() - 1) * 500000;
            // lm is the min index, which equals the years shown because the min list starts at 1.
            // lx is parsed from the max text, or is the league's contract-year limit when unset.
            var lm = GetMinLgt();
            var lx = GetMaxLgt();

            // All four bounds are zeroed only when all four salary and length drop-downs are
            // unset. If any one is set, an unset length max still passes the league limit rather
            // than 0.
            if (ddSalMin.SelectedIndex <= 0 && ddSalMax.SelectedIndex <= 0 && ddLgtMin.SelectedIndex <= 0 && ddLgtMax.SelectedIndex <= 0)
            {
                sm = 0;
                sx = 0;
                lm = 0;
                lx = 0;
            }
                
            // Position goes in as a one-element int array or as null. The argument order puts the
            // defense bounds (GetMaxOvr(2)) before the offense bounds (GetMaxOvr(1)).
            var list = SportLeague.Instance.Search(
                GetCountry(),
                position.HasValue ? new []{(int) position} : null, 
                null,
                GetPlayerType(),
                GetPotential(),
                GetMotivation(), 
                GetMinAge(),
                GetMaxAge(), 
                ovr,
                GetMaxOvr(0),
                sm, sx, lm, lx,
                def,
                GetMaxOvr(2),
                off,
                GetMaxOvr(1),
                GetInjuryResistance());

            // A non-empty result opens SearchList with it; otherwise an error notification is
            // shown and the page stays.
            if (list.Count > 0)
            {
                Controller.Push(new SearchList(list));
            }
            else
            {
                Controller.Notification("No player found", NotificationType.Error);
            }
        }

        /// <summary>
        /// Sets both drop-downs of each pair to index 0 before rebuilding either list, so each
        /// getter reads its default bound. The rebuilt lists then cover the full range, for example
        /// ages 18 to 50 on both sides.
        /// </summary>
        private void BtnClear_Clicked()
        {
            ddCountry.SelectedIndex = 0;
            ddPosition.SelectedIndex = 0;
            ddPlayerType.SelectedIndex = 0;
            ddPotential.SelectedIndex = 0;
            ddMotivation.SelectedIndex = 0;
            ddInjuryResistance.SelectedIndex = 0;
            
            ddAgeMin.SelectedIndex = 0;
            ddAgeMax.SelectedIndex = 0;
            // The max list is rebuilt first; with the min already at 0, GetAgeMaxList starts from
            // 18.
            ddAgeMax.ItemsSource = GetAgeMaxList();
            ddAgeMax.Build();
            ddAgeMin.ItemsSource = GetAgeMinList();
            ddAgeMin.Build();
            
            ddOvrMin.SelectedIndex = 0;
            ddOvrMax.SelectedIndex = 0;
            ddOvrMax.ItemsSource = GetOvrMaxList(0);
            ddOvrMax.Build();
            ddOvrMin.ItemsSource = GetOvrMinList(0);
            ddOvrMin.Build();

            ddOffMin.SelectedIndex = 0;
            ddOffMax.SelectedIndex = 0;
            ddOffMax.ItemsSource = GetOvrMaxList(1);
            ddOffMax.Build();
            ddOffMin.ItemsSource = GetOvrMinList(1);
            ddOffMin.Build();
            
            ddDefMin.SelectedIndex = 0;
            ddDefMax.SelectedIndex = 0;
            ddDefMax.ItemsSource = GetOvrMaxList(2);
            ddDefMax.Build();
            ddDefMin.ItemsSource = GetOvrMinList(2);
            ddDefMin.Build();
            
            ddSalMin.SelectedIndex = 0;
            ddSalMax.SelectedIndex = 0;
            ddSalMax.ItemsSource = GetSalMaxList();
            ddSalMax.Build();
            ddSalMin.ItemsSource = GetSalMinList();
            ddSalMin.Build();

            ddLgtMin.SelectedIndex = 0;
            ddLgtMax.SelectedIndex = 0;
            ddLgtMax.ItemsSource = GetLgtMaxList();
            ddLgtMax.Build();
            ddLgtMin.ItemsSource = GetLgtMinList();
            ddLgtMin.Build();
            
            // The offense and defense drop-downs are set visible as part of the reset.
            ddDefMax.IsVisible = true;
            ddDefMin.IsVisible = true;
            ddOffMax.IsVisible = true;
            ddOffMin.IsVisible = true;
            
            // This confirmation goes through the popup service directly, while the search result
            // uses Controller.Notification.
            PopupNavigation.Instance.PushAsync(new Notification("Clear succesful", NotificationType.Success));
        }

        /// <summary>
        /// Position, player type, potential and motivation need no reaction, because their lists do
        /// not depend on any other choice.
        /// </summary>
        private void PositionIndexChanged(object o)
        {
            
        }
        
        private void PlayerTypeIndexChanged(object o)
        {
            
        }
        
        private void PotentialIndexChanged(object o)
        {
            
        }
        
        private void MotivationIndexChanged(object o)
        {
			
        }
        
        /// <summary>
        /// Rebuilds the max list to start at the new minimum, then reselects the earlier max by its
        /// text, since that value now sits at another index. Example: min 25 makes the max list
        /// None, 25…50; an earlier "30" moves to index 6, and GetMaxAge gives 6 − 1 + 25 = 30. If
        /// the old value is gone, the selection is whatever Build leaves.
        /// </summary>
        private void AgeMinIndexChanged(object o)
        {
            var str = ddAgeMax.SelectedItem;
            ddAgeMax.ItemsSource = GetAgeMaxList();
            ddAgeMax.Build();
            if (str != "" && ddAgeMax.ItemsSource.Contains(str))
                ddAgeMax.SelectedItem = str;
        }
		
        /// <summary>
        /// Mirror of the min handler: the min list is rebuilt to end at the new maximum, and the
        /// old min is kept if it still fits.
        /// </summary>
        private void AgeMaxIndexChanged(object o)
        {
            var str = ddAgeMin.SelectedItem;
            ddAgeMin.ItemsSource = GetAgeMinList();
            ddAgeMin.Build();
            if (str != "" && ddAgeMin.ItemsSource.Contains(str))
                ddAgeMin.SelectedItem = str;
        }
		
        /// <summary>
        /// Same pattern for the overall rating with type 0. Offense uses type 1 and defense type 2
        /// in the handlers below.
        /// </summary>
        private void OvrMinIndexChanged(object o)
        {
            var str = ddOvrMax.SelectedItem;
            ddOvrMax.ItemsSource = GetOvrMaxList(0);
            ddOvrMax.Build();
            if (str != "" && ddOvrMax.ItemsSource.Contains(str))
                ddOvrMax.SelectedItem = str;
        }
		
        private void OvrMaxIndexChanged(object o)
        {
            var str = ddOvrMin.SelectedItem;
            ddOvrMin.ItemsSource = GetOvrMinList(0);
            ddOvrMin.Build();
            if (str != "" && ddOvrMin.ItemsSource.Contains(str))
                ddOvrMin.SelectedItem = str;
        }

        private void OffMinIndexChanged(object o)
        {
            var str = ddOffMax.SelectedItem;
            ddOffMax.ItemsSource = GetOvrMaxList(1);
            ddOffMax.Build();
            if (str != "" && ddOffMax.ItemsSource.Contains(str))
                ddOffMax.SelectedItem = str;
        }
		
        private void OffMaxIndexChanged(object o)
        {
            var str = ddOffMin.SelectedItem;
            ddOffMin.ItemsSource = GetOvrMinList(1);
            ddOffMin.Build();
            if (str != "" && ddOffMin.ItemsSource.Contains(str))
                ddOffMin.SelectedItem = str;
        }

        private void DefMinIndexChanged(object o)
        {
            var str = ddDefMax.SelectedItem;
            ddDefMax.ItemsSource = GetOvrMaxList(2);
            ddDefMax.Build();
            if (str != "" && ddDefMax.ItemsSource.Contains(str))
                ddDefMax.SelectedItem = str;
        }
		
        private void DefMaxIndexChanged(object o)
        {
            var str = ddDefMin.SelectedItem;
            ddDefMin.ItemsSource = GetOvrMinList(2);
            ddDefMin.Build();
            if (str != "" && ddDefMin.ItemsSource.Contains(str))
                ddDefMin.SelectedItem = str;
        }

        /// <summary>
        /// Same pattern for salary. Reselecting by text matters here because the max list's start,
        /// and so each index's meaning, moves with the min index.
        /// </summary>
        private void SalMinIndexChanged(object o)
        {
            var str = ddSalMax.SelectedItem;
            ddSalMax.ItemsSource = GetSalMaxList();
            ddSalMax.Build();
            if (str != "" && ddSalMax.ItemsSource.Contains(str))
                ddSalMax.SelectedItem = str;
        }
		
        private void SalMaxIndexChanged(object o)
        {
            var str = ddSalMin.SelectedItem;
            ddSalMin.ItemsSource = GetSalMinList();
            ddSalMin.Build();
            if (str != "" && ddSalMin.ItemsSource.Contains(str))
                ddSalMin.SelectedItem = str;
        }
        
        /// <summary>
        /// Same pattern for contract length. GetMaxLgt reads the max text directly, but
        /// GetLgtMinList still depends on it.
        /// </summary>
        private void LgtMinIndexChanged(object o)
        {
            var str = ddLgtMax.SelectedItem;
            ddLgtMax.ItemsSource = GetLgtMaxList();
            ddLgtMax.Build();
            if (str != "" && ddLgtMax.ItemsSource.Contains(str))
                ddLgtMax.SelectedItem = str;
        }
		
        private void LgtMaxIndexChanged(object o)
        {
            var str = ddLgtMin.SelectedItem;
            ddLgtMin.ItemsSource = GetLgtMinList();
            ddLgtMin.Build();
            if (str != "" && ddLgtMin.ItemsSource.Contains(str))
                ddLgtMin.SelectedItem = str;
        }

        /// <summary>
        /// Minimum ages run from 18 up to the current max age inclusive, so index i means age 17 +
        /// i, which GetMinAge inverts.
        /// </summary>
        private List<string> GetAgeMinList()
        {
            var list = new List<string> {"None"};
            for (var i = 18; i < GetMaxAge()+1; i++)
                list.Add(i.ToString());
            return list;
        }
		
        /// <summary>
        /// Maximum ages run from the current min age to 50. GetMaxAge adds index − 1 to that same
        /// min, so both must see the min that was in place when this list was built.
        /// </summary>
        private List<string> GetAgeMaxList()
        {
            var list = new List<string> {"None"};
            for (var i = GetMinAge(); i < 51; i++)
                list.Add(i.ToString());
            return list;
        }
		
        /// <summary>
        /// Minimum rating runs from 75 up to the current max of the same type, inclusive. Type 0 is
        /// overall, 1 is offense, and any other value is defense, as in GetMinOvr.
        /// </summary>
        private List<string> GetOvrMinList(int type)
        {
            var list = new List<string> {"None"};
            for (var i = 75; i < GetMaxOvr(type)+1; i++)
                list.Add(i.ToString());
            return list;
        }
		
        /// <summary>
        /// Maximum rating runs from the current min of the same type up to 99 inclusive.
        /// </summary>
        private List<string> GetOvrMaxList(int type)
        {
            var list = new List<string> {"None"};
            for (var i = GetMinOvr(type); i < 100; i++)
                list.Add(i.ToString());
            return list;
        }
        
        /// <summary>
        /// Entries are i × 500000 for i from 1 to one below GetMaxSal. With no max chosen, this
        /// stops one step under MaxSalary/500000. With a max chosen, GetMaxSal is one above the
        /// chosen step, so the list ends at the chosen max.
        /// </summary>
        private List<string> GetSalMinList()
        {
            var list = new List<string> {"None"};
            for (var i = 1; i < GetMaxSal(); i++)
                list.Add((i*500000).ToString());
            return list;
        }
		
        /// <summary>
        /// Entries start at the min step, or at 0 when no min is set, and run through
        /// MaxSalary/500000 inclusive. Integer division drops any remainder of MaxSalary.
        /// </summary>
        private List<string> GetSalMaxList()
        {
            var list = new List<string> {"None"};
            for (var i = GetMinSal(); i < 1+SportLeague.Instance.MaxSalary/500000; i++)
                list.Add((i*500000).ToString());
            return list;
        }
		
        /// <summary>
        /// Runs from 1 to GetMaxLgt inclusive, so each index equals its number of years.
        /// </summary>
        private List<string> GetLgtMinList()
        {
            var list = new List<string> {"None"};
            for (var i = 1; i < GetMaxLgt()+1; i++)
                list.Add(i.ToString());
            return list;
        }
		
        /// <summary>
        /// Starts at the min, or at 1 when no min is set (GetMinLgt returns 0), and stops one below
        /// MAX_CONTRACT_YEAR_OWN_PLAYER.
        /// </summary>
        private List<string> GetLgtMaxList()
        {
            var list = new List<string> {"None"};
            for (var i = Math.Max(1,GetMinLgt()); i < SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER; i++)
                list.Add(i.ToString());
            return list;
        }

        private int GetMinAge()
        {
            if (ddAgeMin.SelectedIndex <= 0)
                return 18;
            return ddAgeMin.SelectedIndex-1+18;
        }
        
        /// <summary>
        /// Returns 50 when nothing is chosen. Otherwise the index is offset from the current min
        /// age, matching how GetAgeMaxList was built.
        /// </summary>
        private int GetMaxAge()
        {
            if (ddAgeMax.SelectedIndex <= 0)
                return 50;
            return ddAgeMax.SelectedIndex-1+GetMinAge();
        }

        /// <summary>
        /// type selects overall (0) or offense (1); any other value selects defense.
        /// </summary>
        private int GetMinOvr(int type)
        { 
            DropDown ddOvr;
            if (type == 0)
                ddOvr = ddOvrMin;
            else if (type == 1)
                ddOvr = ddOffMin;
            else 
                ddOvr = ddDefMin;
                
            if (ddOvr.SelectedIndex <= 0)
                return 75;
            return ddOvr.SelectedIndex-1+75;
        }
        
        /// <summary>
        /// Returns 99 when no max is chosen. Otherwise the index is offset from the same type's
        /// current minimum: min index 6 (80) and max index 3 give 3 − 1 + 80 = 82.
        /// </summary>
        private int GetMaxOvr(int type)
        {
            DropDown ddOvr;
            if (type == 0)
                ddOvr = ddOvrMax;
            else if (type == 1)
                ddOvr = ddOffMax;
            else 
                ddOvr = ddDefMax;
            
            
            if (ddOvr.SelectedIndex <= 0)
                return 99;
            return ddOvr.SelectedIndex-1+GetMinOvr(type);
        }
        
        /// <summary>
        /// Returns a step count, not a salary; callers multiply it by 500000.
        /// </summary>
        private int GetMinSal()
        {
            if (ddSalMin.SelectedIndex <= 0)
                return 0;
            return ddSalMin.SelectedIndex;
        }
        
        /// <summary>
        /// With no max, returns the league's top step. Otherwise returns index plus min step, which
        /// is one step above the value shown.
        /// </summary>
        private int GetMaxSal()
        {
            if (ddSalMax.SelectedIndex <= 0)
                return SportLeague.Instance.MaxSalary/500000;
            return ddSalMax.SelectedIndex+GetMinSal();
        }
        
        /// <summary>
        /// The index equals the years because the min list starts at 1; 0 means no minimum.
        /// </summary>
        private int GetMinLgt()
        {
            if (ddLgtMin.SelectedIndex <= 0)
                return 0;
            return ddLgtMin.SelectedIndex;
        }
        
        /// <summary>
        /// Parses the shown text instead of using the index, so the result does not depend on where
        /// the max list starts.
        /// </summary>
        private int GetMaxLgt()
        {
            if (ddLgtMax.SelectedIndex <= 0)
                return SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER;
            return Convert.ToInt16(ddLgtMax.SelectedItem);
        }

        /// <summary>
        /// Index 0 means no filter. Indices 1 to 8 map to fixed values, and any higher index gives
        /// THE_CHOSEN_ONE.
        /// </summary>
        private Potential? GetPotential()
        {
            if (ddPotential.SelectedIndex == 0)
                return null; 
            if (ddPotential.SelectedIndex == 1)
                return Potential.LOW_POTENTIAL;
            if (ddPotential.SelectedIndex == 2)
                return Potential.AVORAGE;
            if (ddPotential.SelectedIndex == 3)
                return Potential.NORMAL;
            if (ddPotential.SelectedIndex == 4)
                return Potential.HIGH_POTENTIAL;
            if (ddPotential.SelectedIndex == 5)
                return Potential.ELITE;
            if (ddPotential.SelectedIndex == 6)
                return Potential.ALL_STAR;
            if (ddPotential.SelectedIndex == 7)
                return Potential.SUPERSTAR;
            if (ddPotential.SelectedIndex == 8)
                return Potential.MVP_CANDIDATE;
            return Potential.THE_CHOSEN_ONE;
        }

        /// <summary>
        /// Index 5 or above gives SMALL_FORWARD.
        /// </summary>
        private Position? GetPosition()
        {
            PositionForwards = false;
            
            if (ddPosition.SelectedIndex == 0)
                return null;
            if (ddPosition.SelectedIndex == 1) 
                return Position.SHOOTING_GUARD;
            if (ddPosition.SelectedIndex == 2) 
                return Position.POINT_GUARD;
            if (ddPosition.SelectedIndex == 3) 
                return Position.CENTER;
            if (ddPosition.SelectedIndex == 4)
                return Position.POWER_FORWARD;
            return Position.SMALL_FORWARD;
        }
     
        /// <summary>
        /// Index 6 or above gives TEAMPLAYER.
        /// </summary>
        private Motivation? GetMotivation()
        {
            if (ddMotivation.SelectedIndex == 0)
                return null;
            if (ddMotivation.SelectedIndex == 1) 
                return Motivation.DIVA;
            if (ddMotivation.SelectedIndex == 2) 
                return Motivation.EGOIST;
            if (ddMotivation.SelectedIndex == 3) 
                return Motivation.ENIGMATIC;
            if (ddMotivation.SelectedIndex == 4) 
                return Motivation.MERCENARY;
            if (ddMotivation.SelectedIndex == 5) 
                return Motivation.PROFESSIONAL;
            return Motivation.TEAMPLAYER;
        }

        /// <summary>
        /// The result is passed as the search's injury argument, the grade Athlete.GetHealth gives:
        /// index 1 ("High") returns ExceedsExpectations, index 2 ("Medium") MeetsExpectations,
        /// and anything higher DoesNotMeetExpectations.
        /// </summary>
        private Motivation? GetInjuryResistance()
        {
            if (ddInjuryResistance.SelectedIndex == 0)
                return null;
            if (ddInjuryResistance.SelectedIndex == 1) 
                return Motivation.ExceedsExpectations;
            if (ddInjuryResistance.SelectedIndex == 2) 
                return Motivation.MeetsExpectations;
            return Motivation.DoesNotMeetExpectations;
        }
        
        /// <summary>
        /// Converts the full name shown back into a Country, because the sorted list's indices do
        /// not follow the enum.
        /// </summary>
        private Country? GetCountry()
        {
            if (ddCountry.SelectedIndex == 0)
                return null;
            return ddCountry.SelectedItem.GetCountryFromLong();
        }
		
        /// <summary>
        /// Returns the enum's int value because Search takes player type as an int. Index 3 or
        /// above gives CHAMPION.
        /// </summary>
        private int? GetPlayerType()
        {
            if (ddPlayerType.SelectedIndex <= 0)
                return null;
            if (ddPlayerType.SelectedIndex == 1) 
                return (int) PlayerType.VETERAN;
            if (ddPlayerType.SelectedIndex == 2)
                return (int) PlayerType.NORMAL;
            return (int) PlayerType.CHAMPION;
        }

        /// <summary>
        /// Sets items, selection handler and title, then builds the control. Index 0 is selected
        /// only after Build, so each drop-down opens on None.
        /// </summary>
        private void BuildDropDown(List<String> list, Action<object> action, DropDown dropDown, String title)
        {
            dropDown.ItemsSource = list;
            dropDown.OnItemSelected = action;
            dropDown.Title = title;
            dropDown.Build();
            dropDown.SelectedIndex = 0;
        }
        
        public override void SetColors()
        {
            // Outer layout and stack share the theme's content colour, the same colour the
            // buttons' primary colour is chosen against.
            xLayout.BackgroundColor = Theme.ContentColor;
            stk.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            // The title is set on the page and also passed to the controller.
            Title = "Search";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// This page sets no images, gestures or toolbar items.
        /// </summary>
        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
        }
    }
}
