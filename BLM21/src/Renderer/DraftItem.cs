/*
 * Draws one draft slot as a rounded card with a coloured header and a body naming the rookie taken
 * there. Each constructor stores the pick, team or round it needs and calls Build. Update later
 * stores a rookie and calls Build again, which replaces the whole card using the current fields.
 * The mode passed to Build must match the constructor used: mode 0 reads Pick, mode 1 reads Team's
 * city, and mode 2 needs only Round.
 */
using BLM21.Control;
using BLM21.Enumerable;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// One slot of the draft strip: a header naming the slot and, below it, the rookie taken
    /// there. The mode passed to Build and Update says what the header shows: 0 a draft pick
    /// (original team's logo, round and overall number), 1 a team, 2 a fantasy draft round.
    /// </summary>
    public class DraftItem : ContentView
    {
        public LegacyPick Pick { get; private set; }
        /// <summary>
        /// The rookie taken in this slot, or null while it is open.
        /// </summary>
        public Athlete Rookie { get; set; }

        private LegacyTeam UserTeam { get; set; }
        private LegacyTeam Team { get; set; }
        private int Round { get; set; }

        public DraftItem(LegacyTeam userTeam, LegacyPick pick)
        {
            UserTeam = userTeam;
            Pick = pick;
            // The header uses the pick's original team, so its logo and colour stay the same
            // whoever now holds the pick.
            Team = SportLeague.Instance.GetTeam(pick.Original);
            Round = pick.Round;
            Build(0);
        }

        public DraftItem(LegacyTeam userTeam, LegacyTeam team)
        {
            UserTeam = userTeam;
            Team = team;
            Build(1);
        }

        public DraftItem(LegacyTeam userTeam, int round)
        {
            UserTeam = userTeam;
            // A round slot takes the user's team, so its header shows that team's colour.
            Team = userTeam;
            Round = round;
            Build(2);
        }

        public void Build(int mode)
        {
            // Falls back to the user's team colour when Team is null.
            Color color = Controller.GetPrimaryColor(Team ?? UserTeam);
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                BackgroundColor = color,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Round slots (mode 2) never show a logo, even though Team is set to the user's team.
            if (mode != 2 && Team != null)
            {
                header.Children.Add(new Image { Source = Controller.GetTeamLogo(Team, ImageSize.Small, false), HeightRequest = 20, WidthRequest = 20, Aspect = Aspect.AspectFit });
            }
            // For example, mode 0 with Round 2 and Pick.Total 35 shows "R2 #35"; mode 2 with round
            // 3 shows "ROUND 3".
            header.Children.Add(new Label
            {
                Text = mode == 0 ? "R" + Round + " #" + Pick.Total : (mode == 1 ? Team.ShortCity : "ROUND " + Round),
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                TextColor = Controller.GetTextColor(color),
                VerticalTextAlignment = TextAlignment.Center,
            });

            // The fixed height keeps open slots and filled slots the same size, whether or not the
            // second line is added.
            var body = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(5),
                BackgroundColor = Controller.Theme.ItemColor,
                HeightRequest = 40,
            };
            body.Children.Add(new Label
            {
                Text = Rookie == null ? "-" : Rookie.ShortName,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                TextColor = Controller.Theme.MainTextColor,
                LineBreakMode = LineBreakMode.TailTruncation,
            });
            // The position and overall line appears only once a rookie fills the slot.
            if (Rookie != null)
            {
                body.Children.Add(new Label
                {
                    Text = Rookie.GetPositionString() + " | " + Rookie.Overall,
                    FontSize = 11,
                    TextColor = Controller.Theme.LightTextColor,
                });
            }

            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            layout.Children.Add(header);
            layout.Children.Add(body);
            // The border is highlighted only in team mode, and only for the user's own team.
            Content = new Frame
            {
                Content = layout,
                Padding = 0,
                HasShadow = false,
                CornerRadius = 5,
                IsClippedToBounds = true,
                BorderColor = Team != null && Team.Id == UserTeam.Id && mode == 1 ? Controller.Theme.MainTextColor : Controller.Theme.SeparatorColor,
            };
            WidthRequest = 110;
            Padding = new Thickness(2, 5);
        }

        /// <summary>
        /// Shows the rookie taken here (null empties the slot) in the given mode.
        /// </summary>
        public void Update(Athlete rookie, int mode)
        {
            // Rookie must be set before Build, because Build reads it to fill the body.
            Rookie = rookie;
            Build(mode);
        }
    }
}
