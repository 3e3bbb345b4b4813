/*
 * Builds the tournament list page from the league's shared tournament collection. Each tournament
 * becomes a clickable card that opens its detail card, with a tag derived from its status. Cards
 * go into either an active or an inactive section. Each card is also added as its own row in the
 * gamepad selection grid.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BLM21.Visual;
using BLM21.Control;
using LegacyCore.Model;
using BLM21.Renderer;
using LegacyCore.Utils;

namespace BLM21.View
{
    public partial class Tournaments : HLMPage
    {
        public Tournaments() : base(true)
        {
            InitializeComponent();
            Render();

            foreach (LegacyTournament tournament in SportLeague.Instance.Tournaments)
            {
                SimpleCardItem sci = new SimpleCardItem();
                // Tournaments with Planned status keep this start-date tag, because none of the
                // branches below replace it.
                string tag = "Starting on " + tournament.StartDate.ToShortDateString();

                if (tournament.Status == TournamentStatus.Active)
                    tag = "Active";
                else if (tournament.Status == TournamentStatus.PreliminaryRounds)
                    tag = "Preliminary Rounds";
                else if (tournament.Status == TournamentStatus.EleminationRounds)
                    tag = "Elimination Rounds";
                else if (tournament.Status == TournamentStatus.Completed)
                    tag = "Winner : " + tournament.Winner.Last().City;

                sci.Build(tournament.Name, tag, false);
                // The foreach variable is captured fresh on each pass, so every card opens its own
                // tournament.
                sci.OnClick = () => Controller.Push(new TournamentCard(tournament, 0), true);
                // Other statuses go to the active section, which stays hidden until it receives
                // its first card.
                if (tournament.Status == TournamentStatus.Planned || tournament.Status == TournamentStatus.Completed)
                    inactiveLayout.Children.Add(sci);
                else
                {
                    activeLayout.IsVisible = true;
                    blockActive.IsVisible = true;
                    activeLayout.Children.Add(sci);
                }
                // Rows follow league order, not the order of the two visual sections.
                GameControllerArray.AddRow(new List<IGameController>() { sci});
            }
            // Starts gamepad focus on the first card added.
            GameControllerArray.SetActive(0, 0);
        }
        void SetGameController()
        {
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(xLayout, svstk, y);
            };
            GameControllerArray.ScrollView = xLayout;
        }
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
        }
        public override void SetText()
        {
            Title = "Tournaments";
            Controller.SetTitle(Title);
        }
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
