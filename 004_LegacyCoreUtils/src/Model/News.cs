using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The league news feed, oldest first, told from what the league keeps: its trades and the
    /// injuries of its players.
    /// </summary>
    public static class News
    {
        /// <summary>
        /// A new list each call, so callers may reorder or filter it. A trade is listed under its
        /// trade id, an injury under the player's id; news of the user's team, or of a player of
        /// 80 or more, is popular.
        /// </summary>
        public static List<NewsItem> GetNews()
        {
            LegacySportLeague league = SportLeague.Instance;
            List<NewsItem> items = new List<NewsItem>();
            foreach (LegacyTradeHistory trade in league.TradeHistory ?? new List<LegacyTradeHistory>())
            {
                List<Athlete> one = trade.PlayerOneId.Select(x => league.GetPlayer(x)).Where(x => x != null).ToList();
                List<Athlete> two = trade.PlayerTwoId.Select(x => league.GetPlayer(x)).Where(x => x != null).ToList();
                LegacyTeam teamOne = league.GetTeam(trade.TeamOneId);
                LegacyTeam teamTwo = league.GetTeam(trade.TeamTwoId);
                items.Add(new NewsItem
                {
                    Type = NewsType.TRADE,
                    Id = trade.Id,
                    Date = trade.Date,
                    Team = teamOne,
                    Content = teamOne?.CityName + " trade " + Describe(one, trade.PickOneId.Count) + " to " + teamTwo?.CityName + " for " + Describe(two, trade.PickTwoId.Count) + ".",
                    Popular = trade.TeamOneId == league.UserTeam?.Id || trade.TeamTwoId == league.UserTeam?.Id || one.Concat(two).Any(x => x.Overall >= 80)
                });
            }
            foreach (Athlete athlete in league.PlayerList.Where(x => x.Injured && x.GetTeam() != null))
            {
                foreach (LegacyInjury injury in athlete.Injuries)
                {
                    items.Add(new NewsItem
                    {
                        Type = NewsType.INJURY,
                        Id = athlete.Id,
                        Date = injury.Date,
                        Team = athlete.GetTeam(),
                        Content = athlete.FullName + " " + injury.Description + " and is expected to miss " + injury.Recovery + " days.",
                        Popular = athlete.TeamId == league.UserTeam?.Id || athlete.Overall >= 80
                    });
                }
            }
            return items.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// "A. Name, B. Name and 2 picks", or "nothing" for an empty side.
        /// </summary>
        private static string Describe(List<Athlete> players, int picks)
        {
            List<string> parts = players.Select(x => x.ShortName).ToList();
            if (picks > 0)
            {
                parts.Add(picks + (picks == 1 ? " pick" : " picks"));
            }
            return parts.Count == 0 ? "nothing" : parts.Count == 1 ? parts[0] : string.Join(", ", parts.Take(parts.Count - 1)) + " and " + parts.Last();
        }
    }
}
