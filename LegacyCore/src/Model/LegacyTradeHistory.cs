using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A past trade: its id (one above the last trade's), the date, the two teams and the ids of
    /// the players and picks each side sent.
    /// </summary>
    [Serializable]
    public class LegacyTradeHistory
    {
        public LegacyTradeHistory(LegacyTradeOffer offer, DateTime date)
        {
            Id = SportLeague.Instance.TradeHistory.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            Date = date;
            TeamOneId = offer.One.Id;
            TeamTwoId = offer.Two.Id;
            PlayerOneId = offer.PlayerOne.Select(x => x.Id).ToList();
            PlayerTwoId = offer.PlayerTwo.Select(x => x.Id).ToList();
            PickOneId = offer.PickOne.Select(x => x.Id).ToList();
            PickTwoId = offer.PickTwo.Select(x => x.Id).ToList();
        }

        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int TeamOneId { get; set; }
        public int TeamTwoId { get; set; }
        public List<int> PlayerOneId { get; set; } = new List<int>();
        public List<int> PlayerTwoId { get; set; } = new List<int>();
        public List<int> PickOneId { get; set; } = new List<int>();
        public List<int> PickTwoId { get; set; } = new List<int>();
    }
}
