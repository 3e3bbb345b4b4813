using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The league news feed, oldest first: the trades told from the league's TradeHistory, and
    /// the news recorded when they happen (LegacySportLeague.NewsList, saved with the career):
    /// signings and extensions, coaches hired and fired, retirements and injuries.
    /// </summary>
    public static class News
    {
        /// <summary>
        /// Records a news item of today. News of the user's team is popular too.
        /// </summary>
        internal static void Add(NewsType type, int id, LegacyTeam team, string content, bool popular)
        {
            LegacySportLeague league = SportLeague.Instance;
            league.NewsList.Add(new NewsItem
            {
                Type = type,
                Id = id,
                Date = league.Today?.Date ?? DateTime.Now,
                Team = team,
                Content = content,
                Popular = popular || (team != null && team.Id == league.UserTeam?.Id)
            });
        }

        /// <summary>
        /// A new list each call, so callers may reorder or filter it. A trade is listed under its
        /// trade id, a signing and an injury under the player's id, a coach's news under his id
        /// (while he is in the league's coaches, whose card the page opens) and a retirement under
        /// the id of the player's last team (-1 for none); news of the user's team, or of a player
        /// of 80 or more, is popular. An injury under way that was not recorded (a career saved
        /// before news were) is told from the player's injuries.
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
            items.AddRange(league.NewsList.Where(x => x.Type != NewsType.STAFF || league.GetCoach(x.Id) != null));
            foreach (Athlete athlete in league.PlayerList.Where(x => x.Injured && x.GetTeam() != null))
            {
                foreach (LegacyInjury injury in athlete.Injuries.Where(x => !league.NewsList.Any(y => y.Type == NewsType.INJURY && y.Id == athlete.Id && y.Date == x.Date)))
                {
                    items.Add(new NewsItem
                    {
                        Type = NewsType.INJURY,
                        Id = athlete.Id,
                        Date = injury.Date,
                        Team = athlete.GetTeam(),
                        Content = Tell(athlete, injury),
                        Popular = athlete.TeamId == league.UserTeam?.Id || athlete.Overall >= 80
                    });
                }
            }
            return items.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// The injury as the news tell it.
        /// </summary>
        internal static string Tell(Athlete athlete, LegacyInjury injury)
        {
            return athlete.FullName + " " + injury.Description + " and is expected to miss " + injury.Recovery + " days.";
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
