using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The AI that builds trade offers: buying or selling a player or pick, sign-and-trades
    /// (SuperFix), salary dumps (SuperFixSalary) and offers sent to the user's team.
    /// Each team weighs an asset by its own worth (GetWorth): the athlete's Value or the pick's,
    /// changed by the team's Status and trade block. A team accepts an offer when what it
    /// receives is worth at least what it gives; an AI team trading with the user's team counts
    /// what it receives times GameConfig.TradeDifficulty (below 1 is harder).
    /// </summary>
    public class TradeAI
    {
        /// <summary>
        /// Most assets one side gives: a trade offer shows five rows per side.
        /// </summary>
        const int MAX_ASSETS = 5;

        /// <summary>
        /// Most offers one search returns.
        /// </summary>
        const int MAX_OFFERS = 5;

        /// <summary>
        /// An AI team's offer to the user's team counts what the user receives 10% higher.
        /// </summary>
        const float OPENING_OFFER = 1.1f;

        private static LegacySportLeague League { get { return SportLeague.Instance; } }

        #region Values

        /// <summary>
        /// The trade value of the athlete on the contract: his talent (100 at overall 70, 17% more
        /// per point), projected toward his potential while he is young (four points a grade until
        /// 21, nothing from 27) and lowered by a tenth a year after 29; then a contract better
        /// or worse than neutral (Contract.GetContractValue, 2 is neutral) adds or takes a fifth
        /// of it for each grade and each of up to three years.
        /// </summary>
        public int GetValue(Athlete p, LegacyContract contract)
        {
            int grades = Math.Max(0, (int)p.Goodness - (int)p.Potential);
            float youth = Math.Max(0f, Math.Min(1f, (27 - p.Age) / 6f));
            float talent = 100f * (float)Math.Pow(1.17, p.Overall + grades * 4 * youth - 70);
            if (p.Age > 29)
            {
                talent *= Math.Max(0.25f, 1f - 0.1f * (p.Age - 29));
            }
            if (contract != null && !contract.IsExpired())
            {
                talent += (contract.GetContractValue(p) - 2) * 0.2f * talent * Math.Min(contract.Length, 3);
            }
            return Convert.ToInt32(talent);
        }

        /// <summary>
        /// Refreshes every team's trade block (needs, status, its players' values, the AI's
        /// blocks), then the roles and values of the free agents and prospects. The AI passes
        /// call it first; the league calls it when a game starts or loads and once a day.
        /// </summary>
        public void SetTradeBlocks()
        {
            League.TeamList.ForEach(x => x.TradeBlock.SetTradeBlock());
            foreach (Athlete p in League.GetFreeAgents().Concat(League.RookieList))
            {
                p.SetRole();
                p.Value = GetValue(p, p.Contract);
            }
        }

        /// <summary>
        /// What the asset (an athlete or a pick) is worth to the team. A rebuilding or retooling
        /// team wants youth and picks, a contender veterans; a need counts more, a surplus less.
        /// A later draft's pick loses a tenth a year.
        /// </summary>
        public float GetWorth(LegacyTeam team, object asset)
        {
            bool rebuilding = team.Status <= Status.Retooling;
            bool contending = team.Status >= Status.Contender;
            if (asset is LegacyPick pick)
            {
                float value = pick.Value * (float)Math.Pow(0.9, Math.Max(0, pick.Year - League.Year - 1));
                return value * (team.TradeBlock.IsNeed(pick) ? 1.2f : team.TradeBlock.IsSurplus(pick) ? 0.8f : 1f);
            }
            Athlete p = (Athlete)asset;
            float worth = p.Value;
            if (worth > 0)
            {
                worth *= rebuilding ? (p.Age <= 24 ? 1.2f : p.Age >= 30 ? 0.7f : 1f) : contending ? (p.Age >= 30 ? 1.1f : p.Age <= 22 ? 0.85f : 1f) : 1f;
                worth *= team.TradeBlock.IsNeed(p, false) ? 1.15f : team.TradeBlock.IsSurplus(p) ? 0.85f : 1f;
            }
            return worth;
        }

        /// <summary>
        /// What the team (One or Two of the offer) gains by it, by its own worth: what it receives
        /// times difficulty, less what it gives. The team accepts at 0 or more.
        /// </summary>
        public float GetGain(LegacyTradeOffer offer, LegacyTeam team, float difficulty = 1f)
        {
            bool one = team.Id == offer.One.Id;
            return Assets(offer, !one).Sum(x => GetWorth(team, x)) * difficulty - Assets(offer, one).Sum(x => GetWorth(team, x));
        }

        #endregion Values

        #region Searches

        public List<LegacyTradeOffer> Buy(LegacyPick pick, LegacyTeam team, TradeType type, bool b = false)
        {
            SetTradeBlocks();
            return Buy(pick, League.GetTeam(pick.Owner), team, type, b);
        }
        public List<LegacyTradeOffer> Sell(LegacyPick pick, LegacyTeam team, TradeType type, bool b = false)
        {
            SetTradeBlocks();
            return Sell(pick, team, type, b, x => true);
        }
        public List<LegacyTradeOffer> Buy(Athlete player, LegacyTeam team, TradeType type, bool b = false)
        {
            SetTradeBlocks();
            return Buy(player, player.GetTeam(), team, type, b);
        }
        public List<LegacyTradeOffer> Sell(Athlete player, LegacyTeam team, TradeType type, bool b = false)
        {
            SetTradeBlocks();
            return Sell(player, team, type, b, x => true);
        }

        /// <summary>
        /// Offers for a restricted free agent his team cannot keep, from the teams with the cap
        /// space to sign him at his ask.
        /// </summary>
        public List<LegacyTradeOffer> RFASell(Athlete player, LegacyTeam team, bool b = false)
        {
            SetTradeBlocks();
            int ask = player.GetAskContract().Salary;
            return Sell(player, team, TradeType.RFA, b, x => x.CapSpace >= ask);
        }

        /// <summary>
        /// Offers in which team buys the asset from its owner: team's assets of the kind the type
        /// names, by best fit, until the owner accepts. Each next offer leaves out the main piece
        /// of the one before. With both, team must gain too. Only offers CheckTrade accepts.
        /// </summary>
        private List<LegacyTradeOffer> Buy(object asset, LegacyTeam owner, LegacyTeam team, TradeType type, bool both, float? ownerDifficulty = null)
        {
            List<LegacyTradeOffer> offers = new List<LegacyTradeOffer>();
            if (owner == null || owner.Id == team.Id || !League.TeamList.Contains(owner)
                || (asset is Athlete player && owner.TradeBlock.IsUntradeable(player)) || (asset is LegacyPick pick && !pick.Tradeable))
            {
                return offers;
            }
            float difficulty = ownerDifficulty ?? GetDifficulty(owner, team);
            List<object> pool = GetPool(team, type, false);
            for (int i = 0; i < MAX_OFFERS * 2 && offers.Count < MAX_OFFERS && pool.Count > 0; i++)
            {
                // Odd tries use players only, whose salaries can match the one coming in.
                LegacyTradeOffer offer = NewOffer(team, owner);
                Add(offer, false, asset);
                Fill(offer, team, owner, i % 2 == 0 ? pool : pool.Where(x => x is Athlete).ToList(), difficulty);
                MatchSalary(offer);
                Fill(offer, team, owner, pool, difficulty);
                if (offer.PlayerOne.Count + offer.PickOne.Count == 0)
                {
                    // The owner gives a bad contract away: the buyer sends its least valued asset.
                    Add(offer, true, pool.OrderBy(x => GetWorth(owner, x)).First());
                }
                if (IsGood(offer, owner, difficulty, both ? team : null) && !offers.Any(x => Same(x, offer)))
                {
                    offers.Add(offer);
                }
                if (i % 2 == 1)
                {
                    pool.Remove(Assets(offer, true).OrderByDescending(x => GetWorth(owner, x)).First());
                }
            }
            return offers;
        }

        /// <summary>
        /// Offers in which team sells the asset, at most one per other team the partner filter
        /// lets through (the user's team only with Auto Trade): each buyer gives, by best fit,
        /// as much of its assets of the type's kind as it can while it still gains, trying players
        /// only when that fails CheckTrade. Nobody pays for a bad contract: the buyer then sends
        /// its least valued asset and team adds picks and young players until the buyer gains.
        /// With both, team must gain too.
        /// </summary>
        private List<LegacyTradeOffer> Sell(object asset, LegacyTeam team, TradeType type, bool both, Func<LegacyTeam, bool> partner)
        {
            List<LegacyTradeOffer> offers = new List<LegacyTradeOffer>();
            foreach (LegacyTeam other in League.TeamList.Where(x => x.Id != team.Id && IsAi(x) && x.Players.Count > 0 && partner(x)).OrderBy(x => x.Random).ToList())
            {
                float difficulty = GetDifficulty(other, team);
                foreach (bool playersOnly in new[] { false, true })
                {
                    LegacyTradeOffer offer = NewOffer(team, other);
                    Add(offer, true, asset);
                    List<object> pool = GetPool(other, type, playersOnly);
                    Fill(offer, other, other, pool, difficulty);
                    MatchSalary(offer);
                    if (offer.PlayerTwo.Count + offer.PickTwo.Count == 0 && pool.Count > 0)
                    {
                        Add(offer, false, pool.OrderBy(x => GetWorth(other, x)).First());
                        Fill(offer, team, other, GetPool(team, TradeType.Future, false).Where(x => x != asset).ToList(), difficulty);
                    }
                    if (IsGood(offer, other, difficulty, both ? team : null))
                    {
                        offers.Add(offer);
                        break;
                    }
                }
                if (offers.Count >= MAX_OFFERS)
                {
                    break;
                }
            }
            return offers;
        }

        #endregion Searches

        #region AI passes

        /// <summary>
        /// A trade that fills a need (Day: the sign-and-trade days of September): the first AI
        /// team, in random order, with the need takes a matching player another AI team has in
        /// surplus, the most valuable first, with the type's assets. At most one trade per call.
        /// </summary>
        public void SuperFix(LegacyNeeds need, TradeType type)
        {
            SetTradeBlocks();
            foreach (LegacyTeam team in League.TeamList.Where(x => IsAi(x) && x.TradeBlock.HasNeed(need)).OrderBy(x => x.Random).ToList())
            {
                foreach (Athlete player in League.PlayerList.Where(x => x.TeamId != team.Id && x.HasValidContract() && need.Match(x)
                    && IsAi(x.GetTeam()) && x.GetTeam().TradeBlock.IsSurplus(x)).OrderByDescending(x => x.Value).ToList())
                {
                    LegacyTradeOffer offer = Buy(player, player.GetTeam(), team, type, true).FirstOrDefault();
                    if (offer != null && League.Trade(offer))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Salary dumps (Day: September 5 to 7): each AI team over the hard cap trades players,
        /// the least valued and best paid first, to teams with the cap space to take them, until
        /// it is under the hard cap.
        /// </summary>
        public void SuperFixSalary()
        {
            SetTradeBlocks();
            foreach (LegacyTeam team in League.TeamList.Where(x => IsAi(x) && x.HardCapSpace < 0).ToList())
            {
                foreach (Athlete player in team.Players.Where(x => x.HasValidContract() && !x.AutoGenerated && !team.TradeBlock.IsUntradeable(x))
                    .OrderBy(x => x.Value).ThenByDescending(x => x.GetSalary()).ToList())
                {
                    if (team.HardCapSpace >= 0)
                    {
                        break;
                    }
                    LegacyTradeOffer offer = Sell(player, team, TradeType.Salary, false, x => x.CapSpace > player.GetSalary()).FirstOrDefault();
                    if (offer != null)
                    {
                        League.Trade(offer);
                    }
                }
            }
        }

        /// <summary>
        /// An AI team's offer to the user's team (Day: the days of OnTradeOfferSendToUserTeam):
        /// teams in random order ask for a user player on the block or one they need, and the
        /// first offer the AI team gains by, and that comes within a tenth of what the user's team
        /// values the player (an opening offer), becomes a trade alert for the next day (the day
        /// the simulation shows after this one). With Auto Trade on, the assistant makes it at once.
        /// </summary>
        public void GenerateUserTeamTradeOffer()
        {
            LegacyTeam user = League.UserTeam;
            if (user == null)
            {
                return;
            }
            SetTradeBlocks();
            foreach (LegacyTeam team in League.TeamList.Where(x => x.Id != user.Id && x.Players.Count > 0).OrderBy(x => League.Generator.Next()).ToList())
            {
                foreach (Athlete player in user.Players.Where(x => x.HasValidContract() && !x.AutoGenerated && !user.TradeBlock.IsUntradeable(x)
                    && (user.TradeBlock.IsOnTheBlock(x) || team.TradeBlock.IsNeed(x, false))).OrderByDescending(x => user.TradeBlock.IsOnTheBlock(x)).ToList())
                {
                    LegacyTradeOffer offer = Buy(player, user, team, team.Status <= Status.Retooling ? TradeType.Future : TradeType.Full, true, OPENING_OFFER).FirstOrDefault();
                    if (offer == null)
                    {
                        continue;
                    }
                    if (League.GameConfig?.AutoTrade == true)
                    {
                        League.Trade(offer);
                    }
                    else
                    {
                        League.Notifications.Add(new LegacyAlert(League.Today.Id + 1, (LegacyContract)null, null, false)
                        {
                            IsContract = false, IsTrade = true, AwayTeam = team,
                            UserPlayer = offer.PlayerTwo, UserPick = offer.PickTwo, AwayPlayer = offer.PlayerOne, AwayPick = offer.PickOne
                        });
                    }
                    return;
                }
            }
        }

        #endregion AI passes

        #region Helpers

        /// <summary>
        /// A team the AI trades for: one of the league's teams other than the user's, or the
        /// user's with Auto Trade on.
        /// </summary>
        private static bool IsAi(LegacyTeam team)
        {
            return team != null && League.TeamList.Contains(team) && (team.Id != League.UserTeam?.Id || League.GameConfig?.AutoTrade == true);
        }

        /// <summary>
        /// TradeDifficulty when an AI team accepts an offer of the user's team, else 1.
        /// </summary>
        private static float GetDifficulty(LegacyTeam acceptor, LegacyTeam other)
        {
            return other.Id == League.UserTeam?.Id && acceptor.Id != other.Id ? League.GameConfig?.TradeDifficulty ?? 1f : 1f;
        }

        /// <summary>
        /// The team's tradeable assets of the type's kind: Future and Rebuild give picks and
        /// players 24 or younger, Contend, Salary, Minimum and Sign players only, the others
        /// players and picks. Untradeable players, generated ones and offer sheets stay out.
        /// </summary>
        private static List<object> GetPool(LegacyTeam team, TradeType type, bool playersOnly)
        {
            IEnumerable<Athlete> players = team.Players.Where(x => x.HasValidContract() && !x.AutoGenerated && !x.HasOfferSheet && !team.TradeBlock.IsUntradeable(x));
            IEnumerable<LegacyPick> picks = team.GetPicks().Where(x => x.Tradeable);
            if (type == TradeType.Future || type == TradeType.Rebuild)
            {
                players = players.Where(x => x.Age <= 24);
            }
            else if (playersOnly || type == TradeType.Contend || type == TradeType.Salary || type == TradeType.Minimum || type == TradeType.Sign)
            {
                picks = Enumerable.Empty<LegacyPick>();
            }
            return players.Cast<object>().Concat(playersOnly ? Enumerable.Empty<LegacyPick>() : picks).ToList();
        }

        /// <summary>
        /// Adds assets of adder's pool to its side by best fit for the acceptor's worth: while
        /// the acceptor still loses, the smallest asset that closes the gap (else the largest);
        /// when the acceptor is the one adding, the largest asset it can still give and gain. At
        /// most MAX_ASSETS per side; assets worth nothing to the acceptor are left out.
        /// </summary>
        private void Fill(LegacyTradeOffer offer, LegacyTeam adder, LegacyTeam acceptor, List<object> pool, float difficulty)
        {
            bool one = adder.Id == offer.One.Id;
            pool = pool.Where(x => GetWorth(acceptor, x) > 0 && !Assets(offer, true).Contains(x) && !Assets(offer, false).Contains(x)).ToList();
            while (pool.Count > 0 && Assets(offer, one).Count < MAX_ASSETS)
            {
                float gap = GetGain(offer, acceptor, difficulty);
                object fit;
                if (adder.Id == acceptor.Id)
                {
                    fit = pool.Where(x => GetWorth(acceptor, x) <= gap).OrderByDescending(x => GetWorth(acceptor, x)).FirstOrDefault();
                }
                else if (gap < 0)
                {
                    fit = pool.Where(x => GetWorth(acceptor, x) * difficulty >= -gap).OrderBy(x => GetWorth(acceptor, x)).FirstOrDefault()
                        ?? pool.OrderByDescending(x => GetWorth(acceptor, x)).First();
                }
                else
                {
                    break;
                }
                if (fit == null)
                {
                    break;
                }
                Add(offer, one, fit);
                pool.Remove(fit);
            }
        }

        /// <summary>
        /// While CheckTrade finds a team taking in more salary than it may, that team adds the
        /// player it can give with the least value for his salary, at most MAX_ASSETS per side.
        /// </summary>
        private static void MatchSalary(LegacyTradeOffer offer)
        {
            for (int i = 0; i < MAX_ASSETS; i++)
            {
                (Response response, object subject) = League.Verification.CheckTrade(offer);
                if ((response != Response.IMPOSSIBLE_TRADE && response != Response.IMPOSSIBLE_TRADE_SALARY) || !(subject is LegacyTeam team))
                {
                    return;
                }
                bool one = team.Id == offer.One.Id;
                Athlete filler = GetPool(team, TradeType.Salary, true).Cast<Athlete>().Where(x => !Assets(offer, one).Contains(x) && x.GetSalary() > 0)
                    .OrderBy(x => x.Value / (float)x.GetSalary()).FirstOrDefault();
                if (filler == null || Assets(offer, one).Count >= MAX_ASSETS)
                {
                    return;
                }
                Add(offer, one, filler);
            }
        }

        /// <summary>
        /// An offer the acceptor gains by (and the other team too when given), with something on
        /// both sides, that CheckTrade accepts.
        /// </summary>
        private bool IsGood(LegacyTradeOffer offer, LegacyTeam acceptor, float difficulty, LegacyTeam other)
        {
            return Assets(offer, true).Count > 0 && Assets(offer, false).Count > 0
                && GetGain(offer, acceptor, difficulty) >= 0 && (other == null || GetGain(offer, other) >= 0)
                && League.Verification.CheckTrade(offer).Item1 == Response.POSSIBLE;
        }

        private static LegacyTradeOffer NewOffer(LegacyTeam one, LegacyTeam two)
        {
            return new LegacyTradeOffer(one, two, new List<Athlete>(), new List<Athlete>(), new List<LegacyPick>(), new List<LegacyPick>()) { GeneratedByAI = true };
        }

        /// <summary>
        /// The players and picks one side (One when one) gives.
        /// </summary>
        private static List<object> Assets(LegacyTradeOffer offer, bool one)
        {
            return (one ? offer.PlayerOne.Cast<object>().Concat(offer.PickOne) : offer.PlayerTwo.Cast<object>().Concat(offer.PickTwo)).ToList();
        }

        private static void Add(LegacyTradeOffer offer, bool one, object asset)
        {
            if (asset is LegacyPick pick)
            {
                (one ? offer.PickOne : offer.PickTwo).Add(pick);
                return;
            }
            (one ? offer.PlayerOne : offer.PlayerTwo).Add((Athlete)asset);
            (one ? offer.RetentionOne : offer.RetentionTwo).Add(0f);
        }

        private static bool Same(LegacyTradeOffer a, LegacyTradeOffer b)
        {
            return Assets(a, true).Count == Assets(b, true).Count && !Assets(a, true).Except(Assets(b, true)).Any();
        }

        #endregion Helpers
    }
}
