using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        /// <summary>
        /// Makes the trade: each side's players go to the other team (a retained share of a
        /// salary stays with the sender as dead cap), its picks change owner, the trade is added
        /// to TradeHistory and both lineups are rebuilt. Unless forced, a trade that
        /// Verification.CheckTrade refuses changes nothing and returns false.
        /// </summary>
        public bool Trade(bool force, LegacyTradeOffer offer, List<float> retentionOne, List<float> retentionTwo)
        {
            offer.RetentionOne = retentionOne ?? offer.RetentionOne;
            offer.RetentionTwo = retentionTwo ?? offer.RetentionTwo;
            if (!force && Verification.CheckTrade(offer).Item1 != Response.POSSIBLE)
            {
                return false;
            }

            DateTime date = Today?.Date ?? DateTime.Now;
            TradeHistory.Add(new LegacyTradeHistory(offer, date));
            for (int i = 0; i < offer.PlayerOne.Count; i++)
            {
                MovePlayer(offer.PlayerOne[i], offer.One, offer.Two, i < offer.RetentionOne.Count ? offer.RetentionOne[i] : 0f, date);
            }
            for (int i = 0; i < offer.PlayerTwo.Count; i++)
            {
                MovePlayer(offer.PlayerTwo[i], offer.Two, offer.One, i < offer.RetentionTwo.Count ? offer.RetentionTwo[i] : 0f, date);
            }
            offer.PickOne.ForEach(x => x.Owner = offer.Two.Id);
            offer.PickTwo.ForEach(x => x.Owner = offer.One.Id);
            UpdateLineup(offer.One, GameConfig?.UpdateLineupOnTrade != false);
            UpdateLineup(offer.Two, GameConfig?.UpdateLineupOnTrade != false);
            return true;
        }

        /// <summary>
        /// Withdraws an offer sheet that is no longer valid: the player's own team drops it, the
        /// player loses the offer and the alerts still pending for it are removed.
        /// </summary>
        public void InvalidateOfferSheet(Athlete player, LegacyContract contract)
        {
            player.GetTeam()?.OfferSheetList.RemoveAll(x => x.id == player.Id);
            player.Offers.Remove(contract);
            player.HasOfferSheet = false;
            Notifications.RemoveAll(x => x.IsContract && x.Player == player && x.Contract == contract);
        }

        /// <summary>
        /// Calls players up to the team's roster and sends others down to its minor team, through
        /// the team's lineup (checked by Verification.CheckRosterMove unless forced); the minor
        /// team's lineup is then rebuilt.
        /// </summary>
        public void Mouvement(LegacyTeam team, LegacyTeam minorTeam, List<Athlete> up, List<Athlete> down, bool update, bool force)
        {
            if (team.LineUp.Mouvement(up, down, update, force))
            {
                minorTeam?.LineUp.BestLines(true, true, false);
            }
        }

        /// <summary>
        /// The trade of a LegacyAlert offer: the user's team gives playerOne and pickOne to team
        /// two for playerTwo and pickTwo, as checked by Verification.CheckTrade.
        /// </summary>
        public bool Trade(LegacyTeam one, LegacyTeam two, List<Athlete> playerOne, List<Athlete> playerTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo)
        {
            return Trade(new LegacyTradeOffer(one, two, playerOne, playerTwo, pickOne, pickTwo));
        }

        /// <summary>
        /// Signs the athlete to the contract's team: he leaves any other team, joins this one and
        /// the league's players, and his offers and offer sheets are cleared. A contract marked
        /// IsExtension on a player still under contract becomes that contract's Extension. The
        /// signing is in the news.
        /// </summary>
        public void SignPlayer(Athlete player, LegacyContract contract)
        {
            LegacyTeam team = GetTeam(contract.TeamId);
            DateTime date = Today?.Date ?? DateTime.Now;
            contract.IsAskingContract = false;
            contract.PlayerName = player.FullName;
            if (contract.IsExtension && player.HasValidContract())
            {
                player.Contract.Extension = contract;
                player.AddHistory(HistoryTransaction.Contract, date, "Signed an extension with " + team?.CityName + ": " + contract.Short());
                News.Add(NewsType.CONTRACT, player.Id, team, player.FullName + " signs an extension with " + team?.CityName + ": " + contract.Short() + ".", player.Overall >= 80);
                return;
            }

            bool resigning = player.TeamId == contract.TeamId;
            LegacyTeam old = player.GetTeam();
            if (old != null && old != team)
            {
                LeaveTeam(player, old);
                UpdateLineup(old, false);
            }
            player.Contract = contract;
            player.AskingContract = null;
            player.HadContract = true;
            player.Offers.Clear();
            player.HasOfferSheet = false;
            TeamList.ForEach(x => x.OfferSheetList.RemoveAll(y => y.id == player.Id));
            if (!PlayerList.Contains(player))
            {
                PlayerList.Add(player);
            }
            team?.Add(player, false, false, false);
            player.TeamId = contract.TeamId;
            player.SetContractStatus();
            player.OnContractSigned();
            player.AddHistory(resigning ? HistoryTransaction.Resigning : HistoryTransaction.Signing, date, "Signed with " + team?.CityName + ": " + contract.Short());
            News.Add(NewsType.CONTRACT, player.Id, team, player.FullName + (resigning ? " re-signs with " : " signs with ") + team?.CityName + ": " + contract.Short() + ".", player.Overall >= 80);
            if (team != null)
            {
                UpdateLineup(team, false);
            }
        }

        /// <summary>
        /// An offer of the trade AI, checked again by Verification.CheckTrade before it is made.
        /// </summary>
        public bool Trade(LegacyTradeOffer offer)
        {
            return Trade(false, offer, offer.RetentionOne, offer.RetentionTwo);
        }

        /// <summary>
        /// The player drafted with the pick (same draft year, round and drafting team, and the
        /// same number overall or in the round once the order is known); null if none.
        /// </summary>
        public Athlete GetPlayerFromPickId(int pickId)
        {
            LegacyPick pick = GetPick(pickId);
            if (pick == null)
            {
                return null;
            }
            int inRound = pick.Total - (pick.Round - 1) * TeamList.Count;
            return PlayerList.FirstOrDefault(x => x.Drafted.Item1 == pick.Year && x.Drafted.Item2 == pick.Round && x.Drafted.Item4 == pick.Owner
                && (pick.Total == 0 || x.Drafted.Item3 == pick.Total || x.Drafted.Item3 == inRound));
        }

        /// <summary>
        /// The free agents' answers to their contract offers, once a day while contracts are
        /// answered. An unrestricted player signs the best offer he finds enough
        /// (Athlete.IsOfferEnough) that the team can still make, and turns the others down. An
        /// offer from another team to a restricted player becomes an offer sheet of his team:
        /// the user's team answers it through its alerts, another team matches it at once when it
        /// can (IsMatchOfferSheet). A player under contract answers his team's extension offer
        /// the same way. Each answer to the user's team is added to ContractAnswer.
        /// </summary>
        public void AnswerContractOffers()
        {
            foreach (Athlete player in PlayerList.Where(x => x.Offers.Count > 0 && (!x.HasValidContract() || x.Offers.Any(y => y.IsExtension))).ToList())
            {
                LegacyTeam own = player.GetTeam();
                LegacyContract sheet = player.Offers.FirstOrDefault(x => x.TeamId != player.TeamId);
                if (player.IsRFA() && own != null && sheet != null)
                {
                    if (!own.OfferSheetList.Any(x => x.id == player.Id))
                    {
                        own.AddOfferSheet(player, sheet);
                        if (own.Id != UserTeam?.Id)
                        {
                            own.MatchOfferSheet(own.IsMatchOfferSheet(player, sheet), player);
                        }
                    }
                    continue;
                }

                LegacyContract best = player.Offers.Where(x => player.IsOfferEnough(x) && GetTeam(x.TeamId) != null
                        && Verification.CheckContractOfferIsTeamValid(player, GetTeam(x.TeamId), x) == Response.POSSIBLE)
                    .OrderByDescending(x => (long)x.Salary * x.Length).FirstOrDefault();
                foreach (LegacyContract offer in player.Offers.Where(x => x.TeamId == UserTeam?.Id))
                {
                    ContractAnswer.Add(new[] { player.FullName, offer.Short(), offer == best ? "Accepted" : "Declined", "", player.Id.ToString() });
                }
                if (best != null)
                {
                    SignPlayer(player, best);
                }
                player.Offers.Clear();
            }
        }

        /// <summary>
        /// Moves a traded player from one team to the other. With retention, the sender keeps that
        /// share of the salary as dead cap and the receiver pays the rest.
        /// </summary>
        private void MovePlayer(Athlete player, LegacyTeam from, LegacyTeam to, float retention, DateTime date)
        {
            LeaveTeam(player, from);
            if (retention > 0 && player.HasValidContract())
            {
                from.DeadCapSpace.Add(player.Contract.CopyWithRetention(retention));
                player.Contract = player.Contract.CopyWithRetention(1f - retention);
                player.Contract.IsRetainedContract = false;
            }
            if (player.Contract != null)
            {
                player.Contract.TeamId = to.Id;
            }
            to.Add(player, false, false, false);
            player.AddHistory(HistoryTransaction.TradeSent, date, "Traded by " + from.CityName + " to " + to.CityName);
        }

        /// <summary>
        /// Takes the player off the team: roster, lineup, captaincy and trade block.
        /// </summary>
        internal void LeaveTeam(Athlete player, LegacyTeam team)
        {
            team.Players.Remove(player);
            team.LineUp.RemoveFromLineup(player);
            player.ClearCaptain(team);
            team.TradeBlock.OnTheBlock.RemoveAll(x => x.Id == player.Id);
            team.TradeBlock.Untradeable.RemoveAll(x => x.Id == player.Id);
        }

        /// <summary>
        /// Rebuilds a team's lineup after a transaction (the user's only when best, else it only
        /// drops the players who left) and its minor team's.
        /// </summary>
        internal void UpdateLineup(LegacyTeam team, bool best)
        {
            if (best || team.Id != UserTeam?.Id)
            {
                team.LineUp.BestLines(true, true);
            }
            else
            {
                team.LineUp.SetArrays();
            }
            MinorTeamList.FirstOrDefault(x => x.Affiliate == team.Id)?.LineUp.BestLines(true, true, false);
        }
    }
}
