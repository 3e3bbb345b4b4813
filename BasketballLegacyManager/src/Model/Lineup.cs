/*
 * Keeps a team's basketball lineup as fifteen parallel slots of players, player ids and minutes:
 * slots 0 to 4 hold one starter per position in the order C, PG, PF, SF, SG, slots 5 to 12 the
 * bench, and slots 13 and 14 the scratched players. BestLines rebuilds all slots from the healthy
 * team players. It can first generate players until each position has two, then picks starters,
 * backups and extras with GetLineupPlayerList, deals 48 minutes per position with SetMinutes and
 * updates roster and lineup flags. Roster moves, injury recoveries, switches and unscratching edit
 * single slots, with -1 marking an empty id or a vacated slot's minutes. Players is not
 * serialized, so Load must rebuild it from PlayersIds before the lineup is used. The salary
 * estimates reuse GetLineupPlayerList to decide which players count toward the estimate.
 */
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Lineup : LegacyLineup
    {
        const int LINEUP_COUNT = 13;

        const int MAX_POSITION_COUNT = 5;
        public const int MAJOR_LEAGUE_OVERALL_THRESHOLD = 76;

        /// <summary>
        /// GetLineupPlayerList appends at most this many players after the best two of each
        /// position, so its list never holds more than fifteen entries, matching the slot arrays.
        /// </summary>
        const int MIN_ON_LINEUP = 5;

        /// <summary>
        /// Slots from this index to the end, 13 and 14, hold scratched players; IsScratched and
        /// GetScratched rely on it, and SetMinutes only looks at the slots before it.
        /// </summary>
        const int SCRATCHED_START_INDEX = 13;

        /// <summary>
        /// Minutes are dealt per position, not per team: SetMinute splits exactly this many among a
        /// position's players and GetAvailableMinutes measures what is left against it.
        /// </summary>
        public const int MINUTES_PER_GAME = 48;

        /// <summary>
        /// Not serialized; Load refills it from PlayersIds by id. Each index is a slot kept
        /// parallel to PlayersIds and Minutes.
        /// </summary>
        [NonSerialized]
        public LegacyCore.Model.Athlete[] Players;
        /// <summary>
        /// Id of the player in each slot, -1 when the slot is empty. OnLineup, IsScratched,
        /// GetMinutes and the other lookups find a player's slot here by id.
        /// </summary>
        int[] PlayersIds { get; set; }

        /// <summary>
        /// Minutes per slot for one game; -1 marks a slot never filled or vacated by
        /// RemoveFromLineup, and code that fills a slot turns -1 into 0 or a computed value.
        /// </summary>
        int[] Minutes { get; set; }

        /// <summary>
        /// Allocates the fifteen slots empty; when set is true, SetArrays first matches saved ids
        /// against the team, then BestLines builds a fresh lineup, resetting rosters but not
        /// reloading the team list SetArrays has just loaded.
        /// </summary>
        public Lineup(LegacyCore.Model.LegacyTeam team, bool set, bool contractRequired, bool salarycapRequired, bool discardInjured) : base(team, set, contractRequired, salarycapRequired, discardInjured)
        {
            this.Players = new LegacyCore.Model.Athlete[15];
            this.PlayersIds = new int[15] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
            this.Minutes = new int[15] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

            if (set)
            {
                this.SetArrays();
                this.BestLines(false, true);
            }
        }

        /// <summary>
        /// Rebuilds every slot from scratch. Injured players are left out before selection, and
        /// when generatePlayer is true GenerateMissingPlayers adds players to that healthy list and
        /// to TeamPlayers until each position has two. Slots past the selected list are emptied so
        /// no stale player remains, and minutes and roster flags are recomputed afterwards because
        /// both read the new slots.
        /// </summary>
        public override void BestLines(bool updateTeamList, bool reset, bool generatePlayer = true)
        {
            if (updateTeamList) { this.SetTeamList(); }
            if (reset) { this.ResetRosters(); }

            LeagueId leagueId = this.Team.LeagueId;

            // Sorting by Overall fixes the order in which GetLineupPlayerList takes the extra
            // players after the position pairs.
            List<LegacyCore.Model.Athlete> players = this.TeamPlayers.Where(x => !x.Injured).OrderByDescending(x => x.Overall).ToList();
            if (generatePlayer)
            {
                GenerateMissingPlayers(players);
            }

            var lineup = this.GetLineupPlayerList(players);

            //On rentre les joueurs dans l'enclave
            int count = lineup.Count;
            // Example: with 12 selected players, slots 0 to 11 are filled and slots 12 to 14 are
            // cleared.
            for (int a = 0; a < this.Players.Length; a++)
            {
                if (a < count)
                {
                    this.SetPlayer(lineup[a], a);
                }
                else
                {
                    this.SetPlayer(null, a);
                }
            }

            // Must follow the slot fill, since SetMinutes reads starters and bench from Players.
            this.SetMinutes();

            this.SetOnRoster();
        }

        /// <summary>
        /// Returns up to fifteen players in slot order: the best of each position, then the second
        /// best of each, then up to MIN_ON_LINEUP of the rest in the order they arrive. A position
        /// with no player contributes nothing, so later entries move up; without any C, the best PG
        /// lands at index 0. With two per position plus seven others, indexes 0 to 9 are the pairs
        /// and 10 to 14 the first five others, the last two of which BestLines puts in scratched
        /// slots.
        /// </summary>
        private List<LegacyCore.Model.Athlete> GetLineupPlayerList(List<LegacyCore.Model.Athlete> players)
        {
            var lineup = new List<LegacyCore.Model.Athlete>();
            // Works on a copy, so removing the picked players below leaves the caller's list
            // intact.
            var organisedPlayers = players.ToList();
            // Each position list is sorted by Overall. Starters take slots 0 to 4 in the order C,
            // PG, PF, SF, SG, the order of GetStartingFiveIndexFromPosition.
            var goodC = organisedPlayers.Where(x => x.GetPosition() == 4).OrderByDescending(x => x.Overall).ToList();
            var goodPG = organisedPlayers.Where(x => x.GetPosition() == 0).OrderByDescending(x => x.Overall).ToList();
            var goodPF = organisedPlayers.Where(x => x.GetPosition() == 3).OrderByDescending(x => x.Overall).ToList();
            var goodSF = organisedPlayers.Where(x => x.GetPosition() == 2).OrderByDescending(x => x.Overall).ToList();
            var goodSG = organisedPlayers.Where(x => x.GetPosition() == 1).OrderByDescending(x => x.Overall).ToList();
            if (goodC.Count > 0)
            {
                lineup.Add(goodC[0]);
            }

            if (goodPG.Count > 0)
            {
                lineup.Add(goodPG[0]);
            }

            if (goodPF.Count > 0)
            {
                lineup.Add(goodPF[0]);
            }

            if (goodSF.Count > 0)
            {
                lineup.Add(goodSF[0]);
            }

            if (goodSG.Count > 0)
            {
                lineup.Add(goodSG[0]);
            }

            if (goodC.Count > 1)
            {
                lineup.Add(goodC[1]);
            }

            if (goodPG.Count > 1)
            {
                lineup.Add(goodPG[1]);
            }

            if (goodPF.Count > 1)
            {
                lineup.Add(goodPF[1]);
            }

            if (goodSF.Count > 1)
            {
                lineup.Add(goodSF[1]);
            }

            if (goodSG.Count > 1)
            {
                lineup.Add(goodSG[1]);
            }

            // Removing the picked players keeps the Take below from adding any of them a second
            // time.
            foreach (var item in lineup)
            {
                organisedPlayers.Remove(item);
            }

            lineup.AddRange(organisedPlayers.Take(MIN_ON_LINEUP));

            return lineup;
        }

        /// <summary>
        /// Marks each slotted player as on the roster, and as on the lineup only when its slot
        /// index is below the league's MaxOnLineup; empty slots are skipped.
        /// </summary>
        private void SetOnRoster()
        {
            for (int a = 0; a < this.Players.Length; a++)
            {
                LegacyCore.Model.Athlete p = this.Players[a];

                if (p != null)
                {
                    this.SetOnRoster(p, true);
                    this.SetOnLineup(p, a < SportLeague.Instance.MaxOnLineup);
                }
            }
        }

        /// <summary>
        /// Builds one position's rotation: the occupant of that position's starter slot first,
        /// whatever its own position, then bench players of that position from slots 5 to 12 by
        /// Overall, with nulls dropped; scratched slots are never included. SetMinute splits 48
        /// minutes among them, and (player id, minutes) pairs come back in rotation order. With
        /// updateMinutes true each share is also written to the player's own slot.
        /// </summary>
        public List<(int, int)> SetMinutes(Utils.Position position, bool updateMinutes)
        {
            List<LegacyCore.Model.Athlete> pos = this.Players.Take(SCRATCHED_START_INDEX).ToList();
            // Skip(5) over the first thirteen slots leaves slots 5 to 12, so only the bench is
            // scanned here.
            List<LegacyCore.Model.Athlete> fourth = pos.Skip(5).Where(x => x != null && x.GetPosition() == (int)position).OrderByDescending(x => x.Overall).ToList();
            fourth.Insert(0, pos[this.GetStartingFiveIndexFromPosition(position)]);
            // Drops the starter entry when that slot is empty. SetMinute needs this list
            // non-empty, because Average throws InvalidOperationException on an empty sequence.
            fourth = fourth.Where(x => x != null).ToList();

            int[] minutes = this.SetMinute(fourth);

            List<(int, int)> results = new List<(int, int)>();
            for (int a = 0; a < fourth.Count; a++)
            {
                results.Add((fourth[a].Id, minutes[a]));
                if (updateMinutes)
                {
                    // The slot is found by id, so the value lands on the player's own slot
                    // whatever its place in the rotation.
                    int idx = Array.IndexOf(this.PlayersIds, fourth[a].Id);
                    this.Minutes[idx] = minutes[a];
                }

            }

            return results;
        }

        /// <summary>
        /// Zeroes every slot, scratched and empty ones included, before dealing each position, so
        /// slots no rotation reaches end at 0 instead of keeping old values or -1.
        /// </summary>
        private void SetMinutes()
        {
            for (int a = 0; a < this.Minutes.Length; a++)
            {
                this.Minutes[a] = 0;
            }
            var positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();

            foreach (var b in positions)
            {
                this.SetMinutes(b, true);
            }
        }

        /// <summary>
        /// Deals MINUTES_PER_GAME among a rotation ordered best first. The first three players are
        /// kept, later ones only when far below the average; each kept player's gap from the new
        /// average is clamped to -6..6, rounded and turned into a share of (gap + 6) * 3, from 0 to
        /// 36. Shares fill the result's first entries in kept order, then any excess or shortfall
        /// against 48 is spread over the positive entries. Example: Overall 80, 76 and 72 give gaps
        /// 4, 0 and -4 and shares 30, 18 and 6.
        /// </summary>
        private int[] SetMinute(List<LegacyCore.Model.Athlete> players)
        {
            int remainingMinutes = Lineup.MINUTES_PER_GAME;

            double avg = players.Average(x => x.Overall);


            int[] minutes = new int[players.Count];

            List<LegacyCore.Model.Athlete> remaining = new List<LegacyCore.Model.Athlete>();
            List<double> diff = new List<double>();
            foreach (var ath in players)
            {
                // The clamp keeps dif within -6..6, so the dif < -5.5 test admits a fourth or
                // later player only when its Overall is more than 5.5 below the average.
                double dif = Math.Max(-6, Math.Min(6, ath.Overall - avg));
                if (remaining.Count < 3 || dif < -5.5)
                {
                    remaining.Add(ath);
                    diff.Add(dif);
                }
            }
            players = remaining.ToList();

            // The average is recomputed over the kept players only, so dropped players no longer
            // pull it down.
            avg = players.Average(x => x.Overall);

            int b = 0;
            foreach (var ath in players)
            {
                // Convert.ToInt32 rounds a double to the nearest integer with halves going to the
                // even one, so a gap of 2.5 becomes 2.
                var gap = Convert.ToInt32(Math.Max(-6, Math.Min(6, ath.Overall - avg)));
                // Example: a gap of -6 gives 0 minutes, 0 gives 18 and 6 gives 36.
                int share = (gap + 6) * 3;

                remainingMinutes -= share;
                minutes[b] = share;
                b++;
            }

            // With two players where the second share is 0, the second first gets up to 3 minutes.
            // Example: Overall 90 and 78 give shares 36 and 0, so the second gets 3 and 9 are left
            // to spread.
            if (players.Count == 2 && minutes[1] == 0)
            {
                int delta = Math.Min(3, remainingMinutes);
                remainingMinutes -= delta;
                minutes[1] = delta;
            }

            // A shortfall is split evenly over the first count entries, and the last of them, when
            // there is more than one, also takes the remainder of the integer division so the
            // total reaches 48. Example: 36 and 3 with 9 left give a cut of 4, ending at 40 and 8;
            // a single player with 18 gets all 30 left, ending at 48.
            if (remainingMinutes > 0)
            {
                int count = minutes.Count(x => x > 0);
                int division = remainingMinutes / count;
                for (int a = 0; a < count; a++)
                {
                    if (a != 0 && a == count - 1)
                    {
                        minutes[a] = minutes[a] + (remainingMinutes - (division * (count - 1)));
                    }
                    else
                    {
                        minutes[a] = minutes[a] + division;
                    }
                }
            }
            else if (remainingMinutes < 0)
            {
                // An excess is taken back evenly from the positive shares. Example: 30, 18 and 6
                // sum to 54, 6 too many; the cut is 2 each and the last positive entry loses 6
                // minus 2 times 2, giving 28, 16 and 4.
                int count = minutes.Count(x => x > 0);
                int division = Math.Abs(remainingMinutes) / count;
                bool removed = false;
                for (int a = 0; a < minutes.Length; a++)
                {
                    // A positive share smaller than the per-player cut is set to 0 instead of
                    // going negative.
                    if (minutes[a] > 0 && minutes[a] < division)
                    {
                        minutes[a] = 0;
                        removed = true;
                    }
                }

                // After zeroing, the excess is measured again from the actual sum against 48, and
                // the cut is redone over the shares still positive.
                if (removed)
                {
                    count = minutes.Count(x => x > 0);
                    remainingMinutes = Lineup.MINUTES_PER_GAME - minutes.Sum();
                    division = Math.Abs(remainingMinutes) / count;
                }
                // The last positive entry absorbs the remainder of the integer division when more
                // than one share is cut.
                int last = Array.FindLastIndex(minutes, x => x > 0);
                for (int a = 0; a < minutes.Length; a++)
                {
                    if (minutes[a] <= 0) { continue; }
                    if (count > 1 && a == last)
                    {
                        minutes[a] = minutes[a] - (Math.Abs(remainingMinutes) - (division * (count - 1)));
                    }
                    else
                    {
                        minutes[a] = minutes[a] - division;
                    }
                }
            }

            return minutes;
        }

        /// <summary>
        /// For each position with fewer than two players by GetPlayerForPositionCount, generates
        /// one player with the same fixed arguments GenerateMissingPlayers uses, so a position with
        /// none gains only one per call. The player takes that position's starter slot when empty,
        /// otherwise a slot from index 5 whose id is -1, and a -1 in Minutes there becomes 0. Only
        /// on a team that is not minor is it flagged on lineup and roster and added to TeamPlayers.
        /// </summary>
        public override void GenerateMissingPlayer()
        {
            var positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();

            foreach (var element in positions)
            {
                if (this.GetPlayerForPositionCount((int)element, true) < 2)
                {
                    Model.Player p = SportLeague.Instance.GeneratePlayer(base.TeamId, (int)element, LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.PlayerType>.Random(), Country.USA, 70, 2, Potential.Average, SportLeague.Instance.Year - SportLeague.Instance.Generator.Next(27, 33), false, true) as Model.Player;


                    int idx = this.GetStartingFiveIndexFromPosition(element);
                    if (this.Players[idx] == null)
                    {
                        this.PlayersIds[idx] = p.Id;
                        this.Players[idx] = p;

                        if (this.Minutes[idx] == -1)
                        {
                            this.Minutes[idx] = 0;
                        }
                    }
                    else
                    {
                        // Skipping the five starter slots before IndexOf and adding 5 back turns
                        // an index in the shortened array into a slot index; a first free id at
                        // shortened index 3 means slot 8.
                        int idx2 = Array.IndexOf(this.PlayersIds.Skip(5).ToArray(), -1) + 5;
                        this.PlayersIds[idx2] = p.Id;
                        this.Players[idx2] = p;

                        if (this.Minutes[idx2] == -1)
                        {
                            this.Minutes[idx2] = 0;
                        }
                    }

                    if (!this.Team.IsMinor)
                    {
                        p.OnLineUp = true;
                        p.OnRoster = true;
                        this.TeamPlayers.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Tops up the given healthy list so each position has at least two players: for each
        /// position it generates 2 minus its count, never fewer than 0, appending each new player
        /// both to that list, which BestLines goes on to select from, and to TeamPlayers. Example:
        /// one C and no PG yield one new C and two new PG. Positions are handled in the order C,
        /// PF, PG, SF, SG, and no slot is filled here.
        /// </summary>
        private void GenerateMissingPlayers(List<LegacyCore.Model.Athlete> players)
        {
            int annee = SportLeague.Instance.Year;
            int leagueId = base.TeamId;
            LegacyCore.Model.LegacyTeam team = this.Team;
            LegacyCore.Model.LegacyTeam affi = null;
            if (team.LeagueId == LeagueId.N)
            {
                affi = team.GetAffiliate();
            }


            List<BasketballLegacyManager.Utils.Position> missingPlayersPositions = new List<BasketballLegacyManager.Utils.Position>();

            for (int b = 0; b < Math.Max(0, 2 - players.Count(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.C)); b++)
            {
                missingPlayersPositions.Add(BasketballLegacyManager.Utils.Position.C);
            }

            for (int b = 0; b < Math.Max(0, 2 - players.Count(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.PF)); b++)
            {
                missingPlayersPositions.Add(BasketballLegacyManager.Utils.Position.PF);
            }
            for (int b = 0; b < Math.Max(0, 2 - players.Count(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.PG)); b++)
            {
                missingPlayersPositions.Add(BasketballLegacyManager.Utils.Position.PG);
            }
            for (int b = 0; b < Math.Max(0, 2 - players.Count(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.SF)); b++)
            {
                missingPlayersPositions.Add(BasketballLegacyManager.Utils.Position.SF);
            }
            for (int b = 0; b < Math.Max(0, 2 - players.Count(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.SG)); b++)
            {
                missingPlayersPositions.Add(BasketballLegacyManager.Utils.Position.SG);
            }

            foreach (var x in missingPlayersPositions)
            {
                LegacyCore.Model.Athlete p = SportLeague.Instance.GeneratePlayer(leagueId, Convert.ToInt32(x), LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.PlayerType>.Random(), Country.USA, 70, 2, Potential.Average, annee - SportLeague.Instance.Generator.Next(27, 33), false, true) as Model.Player;
                players.Add(p);
                this.TeamPlayers.Add(p);
            }


        }

        /// <summary>
        /// Counts slots whose player IsLocked reports as locked, and along the way empties every
        /// other slot by setting its player to null and its id to -1; Minutes is left untouched.
        /// </summary>
        private int GetLockCount()
        {
            int count = 0;

            for (int a = 0; a < PlayersIds.Length; a++)
            {
                if (!this.IsLocked(Players[a]))
                {
                    this.PlayersIds[a] = -1;
                    this.Players[a] = null;
                }
                else
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Verify if the player is scratched
        /// </summary>
        /// <param name="p">The player to verify</param>
        /// <returns>true if the player got scratched</returns>
        public override bool IsScratched(LegacyCore.Model.Athlete p)
        {
            // A player absent from PlayersIds gives IndexOf -1 and so counts as not scratched.
            return p != null && Array.IndexOf(this.PlayersIds, p.Id) >= Lineup.SCRATCHED_START_INDEX;
        }

        /// <summary>
        /// Get the list of athletes that are scratched
        /// </summary>
        public override List<LegacyCore.Model.Athlete> GetScratched()
        {
            // Reads slots 13 and 14 directly and drops empty ones, so the result has zero, one or
            // two players.
            return (new List<LegacyCore.Model.Athlete>() { Players[SCRATCHED_START_INDEX], Players[SCRATCHED_START_INDEX + 1] }).Where(x => x != null).ToList();
        }

        ///<summary>
        ///Method used to determine developement penalty, used in the Athlete class
        ///</summary>
        public override float GetDevelopmentPenalty(LegacyCore.Model.Athlete p)
        {
            // Players with Motivation.Sphynx never get a penalty. On LeagueId.M teams a scratched
            // player rated 82 or more gets -7.5, and any other player gets -15 at 74 or less and
            // -10 at 75 to 77. Elsewhere a scratched player at 75 or more gets -7.5, and others
            // get -15 at 83 or more and -10 at 81 or 82. A player in no slot counts as not
            // scratched. Example: a 76 starter on an M team gets -10.
            if (p.Motivation == Motivation.Sphynx) { return 0; }
            float pen = 0f;
            if (this.Team.LeagueId == LeagueId.M)
            {

                if (IsScratched(p))
                {
                    if (p.Overall >= 82) { pen = -7.5f; }
                }
                else
                {
                    if (p.Overall <= 74) { pen = -15; }
                    else if (p.Overall <= 77) { pen = -10; }
                }
            }
            else
            {
                if (IsScratched(p))
                {
                    if (p.Overall >= 75) { pen = -7.5f; }
                }
                else
                {
                    if (p.Overall >= 83) { pen = -15; }
                    else if (p.Overall >= 81) { pen = -10; }
                }
            }
            return pen;
        }

        /// <summary>
        /// Check for athlete in the first lineup index
        /// </summary>
        /// <returns>True if there's atheletes in first lineups</returns>
        public override bool IsValid()
        {
            // Valid only when all five starter slots hold an id and each position's minutes add up
            // to exactly 48 per GetAvailableMinutes, so both over and under allocation fail; a
            // position at 30 and 16 leaves 2 and makes the lineup invalid.
            for (int a = 0; a < 5; a++)
            {
                if (this.PlayersIds[a] == -1) { return false; }
            }

            var positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();

            foreach (var element in positions)
            {
                if (GetAvailableMinutes(element) != 0) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Must run after deserialization, since Players is not serialized and would otherwise be
        /// null; after base.Load it is rebuilt at the length of PlayersIds by looking each id up
        /// with SportLeague.Instance.GetPlayer.
        /// </summary>
        public override void Load(LegacyCore.Model.LegacyTeam team)
        {
            base.Load(team);
            this.Players = new LegacyCore.Model.Athlete[this.PlayersIds.Length];
            for (int a = 0; a < this.PlayersIds.Length; a++)
            {
                this.Players[a] = SportLeague.Instance.GetPlayer(this.PlayersIds[a]);
            }
        }

        /// <summary>
        /// Has no effect for this lineup; Unlock and Switch(one, pos) are empty as well.
        /// </summary>
        public override void Lock(LegacyCore.Model.Athlete a)
        {
        }

        /// <summary>
        /// Applies a roster move when force is true or the league's roster check returns
        /// Response.Success, and returns whether it was applied. Sent-down players are removed
        /// first so their slots are free for call-ups. Each call-up takes the first free slot among
        /// its starter slot and slots 5 to 14, so a scratched slot is used when the bench is full,
        /// and with no free slot it gets none. With update true, BestLines rebuilds the whole
        /// lineup at the end, replacing these placements.
        /// </summary>
        public override bool Mouvement(List<LegacyCore.Model.Athlete> callUp, List<LegacyCore.Model.Athlete> sendDown, bool update, bool force)
        {
            if (force || SportLeague.Instance.Verification.CheckRosterMove(callUp, sendDown, this.Team) == Response.Success)
            {
                // The foreach casts each element to Model.Player, so an Athlete of any other type
                // throws InvalidCastException.
                foreach (Model.Player p in sendDown)
                {
                    this.RemoveFromLineup(p);
                }
                foreach (Model.Player p in callUp)
                {
                    bool found = false;
                    var pos = this.GetPotentialLineupIndexFromPosition(p.Position);
                    for (int a = 0; a < pos.Count && !found; a++)
                    {
                        var candidate = pos[a];
                        if (this.PlayersIds[candidate] == -1)
                        {
                            found = true;
                            this.SetPlayer(p, candidate);
                            this.SetOnRoster(p, true);
                            this.SetOnLineup(p, true);
                            if (update)
                            {
                                // With update, the new player starts with whatever minutes its
                                // position has not yet dealt.
                                this.Minutes[candidate] = this.GetAvailableMinutes(p.Position, 0);
                            }

                            // -1 is the empty-slot marker, so a filled slot is given at least 0.
                            if (this.Minutes[candidate] == -1)
                            {
                                this.Minutes[candidate] = 0;
                            }
                        }
                    }
                    if (SportLeague.Instance.FakeFacePack != null && String.IsNullOrEmpty(p.FaceId) && this.Team.LeagueId == LeagueId.M && !p.AutoGenerated && p.NeedGeneratedFace)
                    {
                        p.GenerateFace();
                    }
                }
                if (this.Team.LeagueId == LeagueId.M && callUp.Count > 0)
                {
                    this.Team.GenerateNumber(false);
                }
                if (update)
                {
                    BestLines(true, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to put a recovered player back in the slots, in this order: its position's empty
        /// starter slot, else the first empty slot from index 5, else the slot of the weakest
        /// on-roster player at its position when the recovered player's Overall is higher. A player
        /// not on the roster first goes through Mouvement without update or force, and a refused
        /// move leaves the slots unchanged. SetTeamList refreshes TeamPlayers at the end in every
        /// case.
        /// </summary>
        public override void OnInjuryRecovery(LegacyCore.Model.Athlete player)
        {
            //Its called on recovery, with recovery eventual transaction already done, teamPlayers recovered, injury already healed
            //check for replacement...
            LegacyCore.Model.Athlete replacement = null;
            var scratched = this.GetScratched();
            // Ordered by Overall descending then salary ascending, so Last() is the lowest rated
            // and, among equals, the highest paid.
            var pretenders = this.GetPlayersFromPosition(player.GetPosition()).Where(x => this.OnRoster(x)).OrderByDescending(x => x.Overall).ThenBy(x => x.GetSalary()).ToList();
            var lineup = this.GetStartingFive();
            var bench = this.GetBench();

            int idx = this.GetStartingFiveIndexFromPosition((Utils.Position)player.GetPosition());
            bool valid = true;
            if (lineup[idx] == null)
            {
                //sign and set in the lineup

                if (!this.OnRoster(player))
                {
                    valid = this.Mouvement(new List<LegacyCore.Model.Athlete>() { player }, new List<LegacyCore.Model.Athlete>(), false, false);
                }
                if (valid)
                {
                    SetPlayer(player, idx);
                }
            }
            else if (this.Players.Skip(5).Count(x => x == null) > 0)
            {
                var idx2 = this.Players.Skip(5).ToList().IndexOf(null) + 5;
                // A null was just found from index 5 on, so IndexOf returns at least 0 and idx2 is
                // at least 5 here.
                if (idx2 >= 5)
                {
                    if (!this.OnRoster(player))
                    {
                        valid = this.Mouvement(new List<LegacyCore.Model.Athlete>() { player }, new List<LegacyCore.Model.Athlete>(), false, false);
                    }
                    if (valid)
                    {
                        SetPlayer(player, idx2);
                    }
                }
            }
            else if (player.Overall > pretenders.Last().Overall)
            {
                replacement = pretenders.Last();
                int idx2 = Array.IndexOf(this.Players, replacement);
                if (!this.OnRoster(player))
                {
                    valid = this.Mouvement(new List<LegacyCore.Model.Athlete>() { player }, new List<LegacyCore.Model.Athlete>() { replacement }, false, false);
                }

                if (valid)
                {
                    // SetPlayer overwrites the replacement's slot before RemoveFromLineup runs, so
                    // when that was its only slot RemoveFromLineup no longer finds it in Players
                    // and only clears its roster and lineup flags, leaving the recovered player in
                    // place.
                    SetPlayer(player, idx2);
                    this.RemoveFromLineup(replacement);
                }
            }

            this.SetTeamList();
        }

        public override bool OnLineup(LegacyCore.Model.Athlete a)
        {
            // Slots 0 to 12 count as on the lineup; the scratched slots and players in no slot do
            // not.
            int idx = Array.IndexOf(this.PlayersIds, a.Id);
            return idx >= 0 && idx <= 12;
        }

        public override bool OnRoster(LegacyCore.Model.Athlete a)
        {
            // Any slot counts, scratched ones included, since every index IndexOf can return is
            // below the array length; only a player in no slot is off the roster.
            int idx = Array.IndexOf(this.PlayersIds, a.Id);
            return idx >= 0 && idx <= this.PlayersIds.Count();
        }

        public override void OnNewYear()
        {
        }

        public override void RemoveFromLineup(LegacyCore.Model.Athlete a)
        {
            // Empties the player's slot with -1 in both PlayersIds and Minutes, the vacancy marker
            // Mouvement and UnScratch search for; roster and lineup flags are cleared even when
            // the player holds no slot.
            int index = Array.IndexOf(this.Players, a);
            if (index >= 0)
            {
                this.Players[index] = null;
                this.PlayersIds[index] = -1;
                this.Minutes[index] = -1;
            }

            this.SetOnRoster(a, false);
            this.SetOnLineup(a, false);
        }

        public override int RosterMoveSalaryEstimation(List<LegacyCore.Model.Athlete> up, List<LegacyCore.Model.Athlete> down)
        {
            // Starts from the team's current daily roster cap and, for each non-null called-up
            // player, swaps the off-roster hit for the on-roster hit, doing the reverse for each
            // sent-down player; the float is rounded to int. Example: 1000 plus a call-up costing
            // 10 off and 50 on gives 1040.
            float salaryCap = this.Team.GetCurrentRosterDailyCap();

            foreach (Model.Player p in up.Where(x => x != null))
            {
                salaryCap = salaryCap - p.GetOffRosterCapHit() + p.GetOnRosterCapHit();
            }
            foreach (Model.Player p in down.Where(x => x != null))
            {
                salaryCap = salaryCap + p.GetOffRosterCapHit() - p.GetOnRosterCapHit();
            }
            return Convert.ToInt32(salaryCap);
        }
        /// <summary>
        /// Estimate the salary cap for a roster move
        /// </summary>
        /// <param name="playerIn">players to add</param>
        /// <param name="playerOut">players to remove</param>
        public override int RosterSalaryEstimation(List<LegacyCore.Model.Athlete> playerIn, List<LegacyCore.Model.Athlete> playerOut, List<float> retainIn, List<float> retainOut)
        {
            // Only contracted incoming players count. The team's contracted players minus
            // playerOut plus playerIn go through GetLineupPlayerList, and only the up to fifteen
            // it selects add their daily cap hit to the total handed to GetProjectedSalaryCap.
            playerIn = playerIn.Where(x => x.HasValidContract()).OrderByDescending(x => x.Overall).ToList();

            var players = this.Team.Players.Where(x => x.HasValidContract()).OrderByDescending(x => x.Overall).ToList();

            foreach (var player in playerOut)
            {
                players.Remove(player);
            }

            players.AddRange(playerIn);


            players = (this.GetLineupPlayerList(players.Where(x => x.HasValidContract()).OrderByDescending(x => x.Overall).ToList()));

            float cap = 0;
            List<float> caps = new List<float>();
            foreach (var a in players)
            {
                cap += a.GetDailyCapHit();
                caps.Add(a.GetDailyCapHit());
            }
            return this.Team.GetProjectedSalaryCap(cap);
        }

        public override int SalaryEstimation(List<LegacyCore.Model.Athlete> players)
        {
            // A null list gives 0. Otherwise GetLineupPlayerList picks from the non-null players:
            // selected ones are priced at their on-roster cap hit and the rest at their off-roster
            // hit, and the daily total times SeasonDays is rounded. Example: of 17 players with
            // two per position, 15 pay on-roster rates and 2 off-roster.
            if (players == null) { return 0; }
            players = players.Where(x => x != null).OrderByDescending(x => x.Overall).ToList();

            List<LegacyCore.Model.Athlete> lineup = GetLineupPlayerList(players);



            float count = 0;
            foreach (LegacyCore.Model.Athlete p in players)
            {
                // Membership is tested by Id, not by reference.
                if (lineup.Count(x => x.Id == p.Id) == 0)
                {
                    count += p.GetOffRosterCapHit();
                }
                else
                {
                    count += p.GetOnRosterCapHit();
                }
            }

            return Convert.ToInt32(count * SportLeague.Instance.SeasonDays);
        }

        /// <summary>
        /// Update the lineup, players id, or generate players 
        /// </summary>
        public override void SetArrays()
        {
            // Reloads TeamPlayers, then rebinds each slot to the team player with the saved id; an
            // id with no match, or a match the as cast turns to null, empties the slot by setting
            // its id to -1. Minutes are left as they were.
            this.SetTeamList();
            bool aff = this.Team.IsMinor;
            for (int a = 0; a < this.PlayersIds.Length; a++)
            {

                this.Players[a] = this.TeamPlayers.FirstOrDefault(x => x.Id == this.PlayersIds[a]) as Model.Player;

                {
                    if (this.Players[a] == null) { this.PlayersIds[a] = -1; }
                }
            }
        }

        ///<summary>
        ///Method used for init the list which will be fill with the best players if lineup's player is injured
        ///For the minors teams, this function will make a list with the active players
        ///</summary>
        public override void SetTeamList()
        {
            // For LeagueId.N teams the pool is the contracted players of the team named by
            // Team.Affiliate; other teams use their own players, filtered to valid contracts only
            // when ContractRequired is set. BestLines and the other selectors draw from this pool.
            if (this.Team.LeagueId == LeagueId.N)
            {
                this.TeamPlayers = (SportLeague.Instance.GetTeam(this.Team.Affiliate) as Model.Team).Players.Where(x => x.HasValidContract()).ToList();
            }
            else
            {
                if (ContractRequired)
                {
                    this.TeamPlayers = this.Team.Players.Where(x => x.HasValidContract()).ToList();
                }
                else
                {
                    this.TeamPlayers = this.Team.Players.ToList();
                }
            }
        }


        public override void Switch(LegacyCore.Model.Athlete one, LegacyCore.Model.Athlete two, int metaPositionIndex = -1)
        {
            //save the player's index in the line
            int oneIndex = one == null ? -1 : Array.IndexOf(this.Players, one);
            // When both players hold slots, the slots trade players and ids while each keeps its
            // Minutes. When two is null or in no slot, one moves to slot metaPositionIndex with
            // its minutes and its old slot takes two with Minutes -1. When one is null, two moves
            // to metaPositionIndex the same way and its old slot is emptied. Nothing changes when
            // both are null.
            int twoIndex = two == null ? -1 : Array.IndexOf(this.Players, two);
            if (one == null && two == null) { return; }
            if (twoIndex >= 0)
            {

                this.Players[twoIndex] = one;
                this.PlayersIds[twoIndex] = one == null ? -1 : one.Id;
            }
            else
            {
                int i = metaPositionIndex;
                this.Players[i] = one;
                this.PlayersIds[i] = one.Id;
                this.Minutes[i] = this.Minutes[oneIndex];
                this.Minutes[oneIndex] = -1;

                this.Players[oneIndex] = null;
                this.PlayersIds[oneIndex] = -1;
            }

            if (oneIndex >= 0)
            {
                this.Players[oneIndex] = two;
                this.PlayersIds[oneIndex] = two == null ? -1 : two.Id;
            }
            else
            {
                int i = metaPositionIndex;
                this.Players[i] = two;
                this.PlayersIds[i] = two.Id;
                this.Minutes[i] = this.Minutes[twoIndex];
                this.Minutes[twoIndex] = -1;

                this.Players[twoIndex] = null;
                this.PlayersIds[twoIndex] = -1;

            }
        }

        public int GetStartingFiveIndexFromPosition(Utils.Position position)
        {
            // Maps a position to its starter slot: C 0, PG 1, PF 2, SF 3, SG 4, the same order
            // GetLineupPlayerList uses when it fills starters; any other value gives -1.
            if (position == Utils.Position.C) { return 0; }
            if (position == Utils.Position.PG) { return 1; }
            if (position == Utils.Position.PF) { return 2; }
            if (position == Utils.Position.SF) { return 3; }
            if (position == Utils.Position.SG) { return 4; }

            return -1;
        }

        public override void Switch(LegacyCore.Model.Athlete one, int pos)
        {

        }

        public override void Unlock(LegacyCore.Model.Athlete a)
        {
        }

        private void SetPlayer(LegacyCore.Model.Athlete player, int position)
        {
            // Keeps Players and PlayersIds in step, writing -1 for null; Minutes is not touched,
            // so callers set it separately.
            this.Players[position] = player;
            this.PlayersIds[position] = player == null ? -1 : player.Id;
        }

        /// <summary>
        /// Return the athletes of the starting five
        /// </summary>
        public List<LegacyCore.Model.Athlete> GetStartingFive()
        {
            // Returns slots 0 to 4 in the order C, PG, PF, SF, SG, with null for an empty starter
            // slot.
            return this.Players.Take(5).ToList();
        }

        /// <summary>
        /// Return athletes that has been selected for playing of the bench
        /// </summary>
        public List<LegacyCore.Model.Athlete> GetBench()
        {
            // With fifteen slots, Skip(5).Take(Length - 7) covers slots 5 to 12 and leaves out the
            // two scratched slots; empty slots are dropped.
            return this.Players.Skip(5).Take(this.Players.Count() - 7).Where(x => x != null).ToList();
        }

        public int GetMinutes(LegacyCore.Model.Athlete player)
        {
            // The player must hold a slot: otherwise IndexOf returns -1 and the array access
            // throws IndexOutOfRangeException. SetMinutes(athlete, minutes) below has the same
            // requirement.
            int idx = Array.IndexOf(PlayersIds, player.Id);
            return this.Minutes[idx];
        }

        public void SetMinutes(LegacyCore.Model.Athlete athlete, int minutes)
        {
            int idx = Array.IndexOf(PlayersIds, athlete.Id);
            this.Minutes[idx] = minutes;
        }

        public int GetAvailableMinutes(Utils.Position position, int minus = 0)
        {
            // Returns 48 minus the positive minutes already dealt to the position's starter slot
            // and to bench players of that position, plus the minus argument. The starter slot
            // counts whatever its occupant's position, and bench players of other positions are
            // ignored. Example: a starter at 30 and one bench player at 12 leave 6; a negative
            // result means over allocation.
            LegacyCore.Model.Athlete lineup = this.Players[this.GetStartingFiveIndexFromPosition(position)];
            List<LegacyCore.Model.Athlete> bench = this.GetBench().Where(x => x != null && x.GetPosition() == (int)position).ToList();
            if (lineup != null)
            {
                bench.Add(lineup);
            }
            var used = 0;

            foreach (var p in bench)
            {
                int idx = Array.IndexOf(PlayersIds, p.Id);
                if (Minutes[idx] > 0)
                {
                    used += Minutes[idx];
                }
            }

            return Lineup.MINUTES_PER_GAME - used + minus;
        }

        public int GetTotalMinutesRemaining()
        {
            // Sums every position's remaining minutes; an over-allocated position counts negative,
            // so it can offset another position's shortfall.
            var positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();

            int total = 0;

            foreach (var b in positions)
            {
                total += GetAvailableMinutes(b);
            }

            return total;
        }

        public override string GetOverview(int[] addition)
        {
            // addition holds extra counts in the order C, PG, PF, SG, SF and needs at least five
            // entries; null means none. The text lists PG, SG, SF, PF, C, as in 2PG | 2SG | 2SF |
            // 2PF | 3C when a C count of 2 gets addition[0] of 1.
            int cc = 0;
            int pgc = 0;
            int pfc = 0;
            int sgc = 0;
            int sfc = 0;

            if (addition != null)
            {
                cc = addition[0];
                pgc = addition[1];
                pfc = addition[2];
                sgc = addition[3];
                sfc = addition[4];
            }

            int cCount = this.GetPlayerForPositionCount((int)Utils.Position.C, true) + cc;
            int pgcount = this.GetPlayerForPositionCount((int)Utils.Position.PG, true) + pgc;
            int pfcount = this.GetPlayerForPositionCount((int)Utils.Position.PF, true) + pfc;
            int sgcount = this.GetPlayerForPositionCount((int)Utils.Position.SG, true) + sgc;
            int sfcount = this.GetPlayerForPositionCount((int)Utils.Position.SF, true) + sfc;

            return pgcount.ToString() + "PG | " + sgcount.ToString() + "SG | " + sfcount.ToString() + "SF | " + pfcount.ToString() + "PF | " + cCount.ToString() + "C";
        }


        public override void UnScratch(LegacyCore.Model.Athlete p)
        {
            // Moves a scratched player to the first slot from index 5 whose id is -1, only while
            // the league's MaxOnLineup is not reached. The free slot is found before the player's
            // own slot is cleared, and a -1 in its Minutes becomes the position's remaining
            // minutes from GetAvailableMinutes.
            if (this.IsScratched(p) && this.GetOnLineup().Count < SportLeague.Instance.MaxOnLineup)
            {
                int idx = Array.IndexOf(this.PlayersIds.Skip(5).ToArray(), -1) + 5;

                int pidx = Array.IndexOf(this.PlayersIds, p.Id);
                this.Players[pidx] = null;
                this.PlayersIds[pidx] = -1;

                this.Players[idx] = p;
                this.PlayersIds[idx] = p.Id;

                if (this.Minutes[idx] == -1)
                {
                    this.Minutes[idx] = this.GetAvailableMinutes((Utils.Position)p.GetPosition());
                }
            }
        }

        /// <summary>
        /// Get the index in thelineup matching to a position
        /// </summary>
        public List<int> GetPotentialLineupIndexFromPosition(Utils.Position position)
        {
            // Starter slot first, then every slot from 5 to the end, scratched ones included;
            // Mouvement takes the first whose id is -1.
            List<int> potential = new List<int>();
            potential.Add(this.GetStartingFiveIndexFromPosition(position));
            for (int a = 5; a < this.PlayersIds.Length; a++)
            {
                potential.Add(a);
            }
            return potential;
        }

        public int GetStarterInCorrectPositionCount()
        {
            // Counts starter slots whose occupant plays the position that slot stands for; an
            // empty slot or a player out of position does not count, so a PF in the C slot with
            // four correct starters gives 4.
            int c = 0;
            var positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();
            foreach (var element in positions)
            {
                int position = this.GetStartingFiveIndexFromPosition(element);
                LegacyCore.Model.Athlete p = this.Players[position];
                if (p != null && p.GetPosition() == (int)element)
                {
                    c++;
                }
            }
            return c;
        }
    }
}
