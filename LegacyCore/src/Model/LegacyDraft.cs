using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// The yearly draft. Selection is the overall number (pick Total, from 1) of the pick on the
    /// clock, Round and Pick its round and number in the round. RookieList holds the rookies
    /// chosen so far in selection order.
    /// </summary>
    public abstract class LegacyDraft
    {
        /// <summary>
        /// The picks of this draft in selection order.
        /// </summary>
        private readonly List<LegacyPick> picks;

        /// <summary>
        /// The team drafts the rookie with the pick on the clock: the rookie becomes one of its
        /// players, without a contract yet, and the choice is recorded. Next moves the clock.
        /// </summary>
        public void Select(LegacyTeam team, LegacyRookie rookie)
        {
            LegacyPick pick = picks[Selection - 1];
            LegacySportLeague league = SportLeague.Instance;
            league.RookieList.Remove(rookie);
            Athlete player = rookie.ToPlayer(team.Id, (pick.Year, Round, Pick, team.Id, Selection));
            player.IsRookie = true;
            player.SetContractStatus();
            player.AddHistory(Utils.HistoryTransaction.Team, league.Today.Date, "Drafted by " + team.CityName + ", round " + Round + ", pick " + Pick);
            league.PlayerList.Add(player);
            team.Add(player, false, false, false);
            OnAthleteSelected(player);
            RookieList.Add(rookie);
            record.Info.Add(new[] { player.Id, team.Id });
        }

        /// <summary>
        /// Record of this draft, added to the league's DraftItemList.
        /// </summary>
        private readonly LegacyDraftItem record;

        public LegacyDraft(List<LegacyPick> picks)
        {
            this.picks = picks.OrderBy(x => x.Total).ToList();
            RookieList = new List<LegacyRookie>();
            // A draft already started this year continues its record, from the pick after the
            // last one made.
            int year = SportLeague.Instance.Year + 1;
            record = SportLeague.Instance.DraftItemList.FirstOrDefault(x => x.Year == year);
            if (record == null)
            {
                record = new LegacyDraftItem { Year = year };
                SportLeague.Instance.DraftItemList.Add(record);
            }
            Selection = record.Info.Count;
            Next();
        }
        public int Round { get; set; }
        public abstract void OnAthleteSelected(Athlete athlete);

        /// <summary>
        /// Puts the next pick on the clock. After the last pick the draft is done: the prospects of
        /// the class nobody chose become free agents, and the league's DraftDone is set.
        /// </summary>
        public void Next()
        {
            Selection++;
            if (Selection > picks.Count)
            {
                LegacySportLeague league = SportLeague.Instance;
                foreach (LegacyRookie rookie in league.RookieList.Where(x => x.DraftEligibility == league.Year).ToList())
                {
                    league.RookieList.Remove(rookie);
                    Athlete player = rookie.ToPlayer(league.UFA_TEAM_ID, (0, 0, 0, 0, -1));
                    player.SetContractStatus();
                    league.PlayerList.Add(player);
                }
                league.DraftDone = true;
                return;
            }
            Round = picks[Selection - 1].Round;
            Pick = picks.Count(x => x.Round == Round && x.Total <= picks[Selection - 1].Total);
        }
        public int Pick { get; set; }
        public List<LegacyRookie> RookieList { get; set; }
        public int Selection { get; set; }

        /// <summary>
        /// The owner of the pick on the clock chooses and the clock moves. The AI takes the best
        /// prospect of this year's class by overall and potential, with a little chance.
        /// </summary>
        public void Sim()
        {
            if (Selection > picks.Count)
            {
                return;
            }
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam team = league.GetTeam(picks[Selection - 1].Owner);
            LegacyRookie rookie = league.RookieList.Where(x => x.DraftEligibility == league.Year)
                .OrderByDescending(x => x.Overall + (8 - (int)x.Potential) * 2 + league.Generator.Next(0, 4)).FirstOrDefault();
            if (team != null && rookie != null)
            {
                Select(team, rookie);
            }
            Next();
        }

        /// <summary>
        /// Every remaining pick is made by Sim.
        /// </summary>
        public void SimAll()
        {
            while (Selection <= picks.Count)
            {
                Sim();
            }
        }
    }
}
