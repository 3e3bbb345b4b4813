/*
 * Shows a trade proposal between two teams as a popup. Each side's players and picks fill five
 * striped rows, under Accept, Edit and Decline buttons colored from the user's team. One
 * constructor takes a single offer, one takes a list browsed with wrap-around arrows, and one
 * takes raw team, athlete and pick lists. Every constructor paints the rows through Constructor,
 * which resets them and rebinds player taps that open an athlete card. Gamepad input reaches the
 * buttons through GameControllerArray, which each constructor builds before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using BLM21.Control;
using BLM21.View;
using BLM21.Renderer;
using LegacyCore.Model;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TradeNotification : Rg.Plugins.Popup.Pages.PopupPage, IGameControllerArray
    {
        /// <summary>
        /// Offer currently on screen, set by the single-offer constructor and by SetOffer. Tap
        /// handlers read it when TradeOffers is null; the raw-list constructor leaves it unset.
        /// </summary>
        public LegacyTradeOffer TradeOffer { get; set; }
        public GameControllerArray GameControllerArray { get; set; }
        /// <summary>
        /// Assigned only by the list constructor. GetTap treats a non-null value as multi-offer
        /// mode and reads the offer from here.
        /// </summary>
        private List<LegacyTradeOffer> TradeOffers { get; set; }
        /// <summary>
        /// Position in TradeOffers. The arrow handlers keep it within 0 to Count - 1 by wrapping at
        /// either end.
        /// </summary>
        private int OfferIndex { get; set; }

        /// <summary>
        /// The offer's One, PlayerOne and PickOne go to the home column, and Two, PlayerTwo and
        /// PickTwo go to the away column.
        /// </summary>
        public TradeNotification(LegacyTradeOffer offer)
        {
            InitializeComponent();

            // Width is the screen width times the notification ratio, capped at 450. For example,
            // 1000 × 0.6 = 600 is capped to 450, while 600 × 0.6 = 360 stays 360.
            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));

            Accept.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Accept.TextColor = Controller.GetTextColor(Accept.BackgroundColor);
            Edit.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Edit.TextColor = Controller.GetTextColor(Edit.BackgroundColor);
            // Decline takes the neutral item background, and its text color is worked out from the
            // user team against that background, so it stands apart from the two team-colored
            // buttons.
            Decline.BackgroundColor = Controller.Theme.ItemColor;
            Decline.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.UserTeam, Decline.BackgroundColor);

            this.TradeOffer = offer;
            Constructor(offer.One, offer.PlayerOne, offer.PickOne, offer.Two, offer.PlayerTwo, offer.PickTwo);

            // This mode has no arrows, so the controller grid holds only the three buttons.
            SetGameController();
        }

        /// <summary>
        /// The list must hold at least one offer, because SetOffer(0) indexes it straight away.
        /// </summary>
        public TradeNotification(List<LegacyTradeOffer> offers)
        {
            InitializeComponent();

            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));

            Accept.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Accept.TextColor = Controller.GetTextColor(Accept.BackgroundColor);
            Edit.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Edit.TextColor = Controller.GetTextColor(Edit.BackgroundColor);
            Decline.BackgroundColor = Controller.Theme.ItemColor;
            Decline.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.UserTeam, Decline.BackgroundColor);
            // Shows the arrows and the "Offer n of m" label, which the other constructors leave
            // hidden.
            stkMultiTrade.IsVisible = true;

            TradeOffers = offers;
            // Fills the rows with the first offer and sets OfferIndex to 0 before the arrow
            // handlers can change it.
            SetOffer(0);

            arrowLeft.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            arrowRight.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);

            TapGestureRecognizer tapLeft = new TapGestureRecognizer();
            // Steps back with wrap-around. With 3 offers, index 0 becomes -1 and is reset to 2.
            tapLeft.Tapped += (s, e) =>
            {
                OfferIndex--;
                if (OfferIndex < 0)
                {
                    OfferIndex = TradeOffers.Count - 1;
                }
                SetOffer(OfferIndex);
            };
            arrowLeft.GestureRecognizers.Add(tapLeft);
            // Repeats the tap logic on the arrow label's own OnClick, so going back works whether
            // the box or the label is activated.
            lblArrowLeft.OnClick = () =>
            {
                OfferIndex--;
                if (OfferIndex < 0)
                {
                    OfferIndex = TradeOffers.Count - 1;
                }
                SetOffer(OfferIndex);
            };

            TapGestureRecognizer tapRight = new TapGestureRecognizer();
            // Steps forward with wrap-around. With 3 offers, index 2 becomes 3 and is reset to 0.
            tapRight.Tapped += (s, e) =>
            {
                OfferIndex++;
                if (OfferIndex >= TradeOffers.Count)
                {
                    OfferIndex = 0;
                }
                SetOffer(OfferIndex);
            };
            lblArrowRight.OnClick = () =>
            {
                OfferIndex++;
                if (OfferIndex >= TradeOffers.Count)
                {
                    OfferIndex = 0;
                }
                SetOffer(OfferIndex);
            };
            arrowRight.GestureRecognizers.Add(tapRight);

            // Row 0 puts both arrows side by side, and each button gets a row of its own below, so
            // the pad can move sideways only between the arrows.
            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow(new List<IGameController>() { lblArrowLeft, lblArrowRight });
            GameControllerArray.AddRow(new List<IGameController>() { Accept });
            GameControllerArray.AddRow(new List<IGameController>() { Edit });
            GameControllerArray.AddRow(new List<IGameController>() { Decline });
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Shows lists without an offer object. TradeOffer and TradeOffers are both left unset, and
        /// no arrows appear.
        /// </summary>
        public TradeNotification(LegacyTeam home, List<Athlete> pHome, List<LegacyPick> piHome, LegacyTeam away, List<Athlete> pAway, List<LegacyPick> piAway)
        {
            InitializeComponent();

            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));

            Accept.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Accept.TextColor = Controller.GetTextColor(Accept.BackgroundColor);
            Edit.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Edit.TextColor = Controller.GetTextColor(Edit.BackgroundColor);
            Decline.BackgroundColor = Controller.Theme.ItemColor;
            Decline.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.UserTeam, Decline.BackgroundColor);

            Constructor(home, pHome, piHome, away, pAway, piAway);

            SetGameController();
        }

        /// <summary>
        /// Replaces any existing grid with a single column of the three buttons, one per row.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow(new List<IGameController>() { Accept });
            GameControllerArray.AddRow(new List<IGameController>() { Edit });
            GameControllerArray.AddRow(new List<IGameController>() { Decline });
            GameControllerArray.SetActive(0, 2);
        }

        /// <summary>
        /// Records the index first, because tap handlers made by Constructor read OfferIndex when
        /// tapped. The label counts from 1, so index 1 of 3 offers reads "Offer 2 of 3".
        /// </summary>
        private void SetOffer(int index)
        {
            OfferIndex = index;
            TradeOffer = TradeOffers[OfferIndex];
            Constructor(TradeOffers[OfferIndex].One, TradeOffers[OfferIndex].PlayerOne, TradeOffers[OfferIndex].PickOne, TradeOffers[OfferIndex].Two, TradeOffers[OfferIndex].PlayerTwo, TradeOffers[OfferIndex].PickTwo);
            lblTradeCount.Text = "Offer " + (OfferIndex + 1).ToString() + " of " + TradeOffers.Count().ToString();
            lblTradeCount.TextColor = Controller.Theme.MainTextColor;
        }

        /// <summary>
        /// Repaints the whole panel for one trade. Each side shows at most five entries, players
        /// first and then picks; anything past the fifth is not displayed.
        /// </summary>
        private void Constructor(LegacyTeam home, List<Athlete> pHome, List<LegacyPick> piHome, LegacyTeam away, List<Athlete> pAway, List<LegacyPick> piAway)
        {
            stkHome.BackgroundColor = Controller.GetPrimaryColor(home);
            stkAway.BackgroundColor = Controller.GetPrimaryColor(away);
            lblHome.TextColor = Controller.GetTextColor(stkHome.BackgroundColor);
            lblAway.TextColor = Controller.GetTextColor(stkAway.BackgroundColor);
            lblHome.Text = home.City;
            lblAway.Text = away.City;

            // Rows 1, 3 and 5 use the row color and rows 2 and 4 the alternate color, giving a
            // striped list.
            stkhome1.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkaway1.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkhome3.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkaway3.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkhome5.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkaway5.BackgroundColor = Controller.UserConfig.Theme.RowColor;
            stkhome2.BackgroundColor = Controller.UserConfig.Theme.AlternateRowColor;
            stkaway2.BackgroundColor = Controller.UserConfig.Theme.AlternateRowColor;
            stkhome4.BackgroundColor = Controller.UserConfig.Theme.AlternateRowColor;
            stkaway4.BackgroundColor = Controller.UserConfig.Theme.AlternateRowColor;

            lblhome1.FontSize = Controller.Theme.TextSize;
            lblhome2.FontSize = Controller.Theme.TextSize;
            lblhome3.FontSize = Controller.Theme.TextSize;
            lblhome4.FontSize = Controller.Theme.TextSize;
            lblhome5.FontSize = Controller.Theme.TextSize;
            lblaway1.FontSize = Controller.Theme.TextSize;
            lblaway2.FontSize = Controller.Theme.TextSize;
            lblaway3.FontSize = Controller.Theme.TextSize;
            lblaway4.FontSize = Controller.Theme.TextSize;
            lblaway5.FontSize = Controller.Theme.TextSize;

            lblhome1.TextColor = Controller.Theme.MainTextColor;
            lblhome2.TextColor = Controller.Theme.MainTextColor;
            lblhome3.TextColor = Controller.Theme.MainTextColor;
            lblhome4.TextColor = Controller.Theme.MainTextColor;
            lblhome5.TextColor = Controller.Theme.MainTextColor;
            lblaway1.TextColor = Controller.Theme.MainTextColor;
            lblaway2.TextColor = Controller.Theme.MainTextColor;
            lblaway3.TextColor = Controller.Theme.MainTextColor;
            lblaway4.TextColor = Controller.Theme.MainTextColor;
            lblaway5.TextColor = Controller.Theme.MainTextColor;

            frame.BackgroundColor = Controller.Theme.ItemColor;
            Title.TextColor = Controller.Theme.MainTextColor;

            // Blanks every row first, so an offer with fewer entries than the one before leaves no
            // old text behind.
            lblhome1.Text = " ";
            lblhome2.Text = " ";
            lblhome3.Text = " ";
            lblhome4.Text = " ";
            lblhome5.Text = " ";
            lblaway1.Text = " ";
            lblaway2.Text = " ";
            lblaway3.Text = " ";
            lblaway4.Text = " ";
            lblaway5.Text = " ";

            // SetOffer calls this method again on every arrow press. Without clearing, recognizers
            // would pile up and one tap would open several player cards.
            stkhome1.GestureRecognizers.Clear();
            stkhome2.GestureRecognizers.Clear();
            stkhome3.GestureRecognizers.Clear();
            stkhome4.GestureRecognizers.Clear();
            stkhome5.GestureRecognizers.Clear();
            stkaway1.GestureRecognizers.Clear();
            stkaway2.GestureRecognizers.Clear();
            stkaway3.GestureRecognizers.Clear();
            stkaway4.GestureRecognizers.Clear();
            stkaway5.GestureRecognizers.Clear();

            // Player rows read "position name (overall)" and get a tap handler that knows the
            // player's list index and side.
            for (int i = 0; i < pHome.Count(); i++)
            {
                if (i == 0)
                {
                    lblhome1.Text = pHome[i].GetShortPositionString() + " " + pHome[i].ShortName + " (" + pHome[i].Overall + ")";
                    int cacheI = i;
                    stkhome1.GestureRecognizers.Add(GetTap(cacheI, true));
                }
                else if (i == 1)
                {
                    lblhome2.Text = pHome[i].GetShortPositionString() + " " + pHome[i].ShortName + " (" + pHome[i].Overall + ")";
                    int cacheI = i;
                    stkhome2.GestureRecognizers.Add(GetTap(cacheI, true));
                }
                else if (i == 2)
                {
                    lblhome3.Text = pHome[i].GetShortPositionString() + " " + pHome[i].ShortName + " (" + pHome[i].Overall + ")";
                    int cacheI = i;
                    stkhome3.GestureRecognizers.Add(GetTap(cacheI, true));
                }
                else if (i == 3)
                {
                    lblhome4.Text = pHome[i].GetShortPositionString() + " " + pHome[i].ShortName + " (" + pHome[i].Overall + ")";
                    int cacheI = i;
                    stkhome4.GestureRecognizers.Add(GetTap(cacheI, true));
                }
                else if (i == 4)
                {
                    lblhome5.Text = pHome[i].GetShortPositionString() + " " + pHome[i].ShortName + " (" + pHome[i].Overall + ")";
                    int cacheI = i;
                    stkhome5.GestureRecognizers.Add(GetTap(cacheI, true));
                }
            }
            // Picks continue below the players. With 2 players and 2 picks, i runs 2 to 3, so
            // piHome[0] fills row 3 and piHome[1] fills row 4. Pick rows get no tap handler.
            for (int i = pHome.Count(); i < (pHome.Count() + piHome.Count()); i++)
            {
                if (i == 0)
                {
                    lblhome1.Text = piHome[i - pHome.Count()].ToString();
                }
                else if (i == 1)
                {
                    lblhome2.Text = piHome[i - pHome.Count()].ToString();
                }
                else if (i == 2)
                {
                    lblhome3.Text = piHome[i - pHome.Count()].ToString();
                }
                else if (i == 3)
                {
                    lblhome4.Text = piHome[i - pHome.Count()].ToString();
                }
                else if (i == 4)
                {
                    lblhome5.Text = piHome[i - pHome.Count()].ToString();
                }
            }
            // The away side follows the same steps as the home side, with false marking the away
            // list for taps.
            for (int i = 0; i < pAway.Count(); i++)
            {
                if (i == 0)
                {
                    lblaway1.Text = pAway[i].GetShortPositionString() + " " + pAway[i].ShortName + " (" + pAway[i].Overall + ")";
                    int cacheI = i;
                    stkaway1.GestureRecognizers.Add(GetTap(cacheI, false));
                }
                else if (i == 1)
                {
                    lblaway2.Text = pAway[i].GetShortPositionString() + " " + pAway[i].ShortName + " (" + pAway[i].Overall + ")";
                    int cacheI = i;
                    stkaway2.GestureRecognizers.Add(GetTap(cacheI, false));
                }
                else if (i == 2)
                {
                    lblaway3.Text = pAway[i].GetShortPositionString() + " " + pAway[i].ShortName + " (" + pAway[i].Overall + ")";
                    int cacheI = i;
                    stkaway3.GestureRecognizers.Add(GetTap(cacheI, false));
                }
                else if (i == 3)
                {
                    lblaway4.Text = pAway[i].GetShortPositionString() + " " + pAway[i].ShortName + " (" + pAway[i].Overall + ")";
                    int cacheI = i;
                    stkaway4.GestureRecognizers.Add(GetTap(cacheI, false));
                }
                else if (i == 4)
                {
                    lblaway5.Text = pAway[i].GetShortPositionString() + " " + pAway[i].ShortName + " (" + pAway[i].Overall + ")";
                    int cacheI = i;
                    stkaway5.GestureRecognizers.Add(GetTap(cacheI, false));
                }
            }
            // Away picks start after the away players, offset by pAway.Count() in the same way.
            for (int i = pAway.Count(); i < (pAway.Count() + piAway.Count()); i++)
            {
                if (i == 0)
                {
                    lblaway1.Text = piAway[i - pAway.Count()].ToString();
                }
                else if (i == 1)
                {
                    lblaway2.Text = piAway[i - pAway.Count()].ToString();
                }
                else if (i == 2)
                {
                    lblaway3.Text = piAway[i - pAway.Count()].ToString();
                }
                else if (i == 3)
                {
                    lblaway4.Text = piAway[i - pAway.Count()].ToString();
                }
                else if (i == 4)
                {
                    lblaway5.Text = piAway[i - pAway.Count()].ToString();
                }
            }
        }

        /// <summary>
        /// The offer is looked up when the row is tapped, not when the handler is made, so it
        /// follows the current OfferIndex. The athlete comes from the offer's PlayerOne or
        /// PlayerTwo, not from the lists passed to Constructor.
        /// </summary>
        private TapGestureRecognizer GetTap(int value, bool home)
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                LegacyTradeOffer tradeOffer = null;
                if (TradeOffers != null)
                {
                    tradeOffer = TradeOffers[OfferIndex];
                }
                else
                {
                    tradeOffer = TradeOffer;
                }
                int thisValue = value;
                List<Athlete> players = home ? tradeOffer.PlayerOne : tradeOffer.PlayerTwo;
                // An index past the end of the list gives null, and the tap does nothing.
                Athlete selectedAthlete = thisValue < players.Count ? players[thisValue] : null;
                if (selectedAthlete != null)
                {
                    // The waiting popup is pushed and awaited first. The card's OnAppearingAction
                    // removes it once the card appears, so it covers the card while it loads.
                    WaitingNotification waiting = new WaitingNotification("");
                    await Controller.PushNotification(waiting);
                    Controller.PushNotification(new PageNotification(new PlayerCard(selectedAthlete, false))
                    {
                        OnAppearingAction = () =>
                        {
                            PopupNavigation.Instance.RemovePageAsync(waiting, true);
                        }
                    });
                }
            };
            return tap;
        }

        /// <summary>
        /// These getters let the caller attach handlers to the buttons; this class attaches none
        /// itself.
        /// </summary>
        public CustomButton GetAccept()
        {
            return Accept;
        }

        public CustomButton GetEdit()
        {
            return Edit;
        }

        public CustomButton GetDecline()
        {
            return Decline;
        }

        /// <summary>
        /// Sets whether tapping outside the frame closes the popup.
        /// </summary>
        public void SetDismissable(bool dismiss)
        {
            CloseWhenBackgroundIsClicked = dismiss;
        }

        /// <summary>
        /// Only hides the button; the controller grid is left as it is.
        /// </summary>
        public void HideAccept()
        {
            Accept.IsVisible = false;
        }

        /// <summary>
        /// Passes the A press to whichever grid cell is active.
        /// </summary>
        public void ButtonA()
        {
            GameControllerArray.Get().GCButtonA();
        }

        /// <summary>
        /// X has no action in this popup.
        /// </summary>
        public void ButtonX()
        {
        }

        /// <summary>
        /// Joystick input is ignored; navigation uses the pad only.
        /// </summary>
        public void LeftJoyStick(float x, float y)
        {
        }

        /// <summary>
        /// 0 moves left, 1 up, 2 right and 3 down in the grid; any other value is ignored.
        /// </summary>
        public void Pad(int position)
        {
            if (position == 0)
            {
                GameControllerArray.Left();
            }
            else if (position == 1)
            {
                GameControllerArray.Up();
            }
            else if (position == 2)
            {
                GameControllerArray.Right();
            }
            else if (position == 3)
            {
                GameControllerArray.Down();
            }
        }
    }
}
