using System;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A draft pick: the draft Year, its Round, the Original team and the current Owner. Total is
    /// the overall selection number once the draft order is known (0 before).
    /// GetLoadString gives the saved form: Id, Year, Owner, Original, Round, Total, Tradeable
    /// joined by SEPARATOR.
    /// </summary>
    [Serializable]
    public abstract class LegacyPick
    {
        public int Owner { get; set; }
        public bool Tradeable { get; set; }
        /// <summary>
        /// Rebuilds a pick from GetLoadString's content.
        /// </summary>
        public LegacyPick(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            Id = Convert.ToInt32(split[0]);
            Year = Convert.ToInt32(split[1]);
            Owner = Convert.ToInt32(split[2]);
            Original = Convert.ToInt32(split[3]);
            Round = Convert.ToInt32(split[4]);
            Total = Convert.ToInt32(split[5]);
            Tradeable = Convert.ToBoolean(split[6]);
        }
        /// <summary>
        /// A new tradeable pick. Its id is one above the highest in the league's PickList, so each
        /// new pick must join PickList before the next one is made.
        /// </summary>
        public LegacyPick(int year, int owner, int original, int round)
        {
            Id = SportLeague.Instance.PickList.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            Year = year;
            Owner = owner;
            Original = original;
            Round = round;
            Tradeable = true;
        }
        /// <summary>
        /// The trade value of the pick, from its overall number. While Total is unknown (0), the
        /// middle of its round is used: with 30 teams, 15 for a first-round pick.
        /// </summary>
        public int Value
        {
            get
            {
                int teams = SportLeague.Instance.TeamList.Count;
                return GetValueFromTotal(Total > 0 ? Total : (Round - 1) * teams + teams / 2);
            }
        }
        protected abstract int GetValueFromTotal(int total);
        public LegacyPick Copy()
        {
            return (LegacyPick)MemberwiseClone();
        }
        /// <summary>
        /// Set on a pick changed in the roster editor; not saved.
        /// </summary>
        public bool Edited { get; set; }
        public string GetLoadString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, Id, Year, Owner, Original, Round, Total, Tradeable);
        }
        public int Id { get; set; }
        public int Original { get; set; }
        public int Round { get; set; }
        public int Total { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// The pick as trade messages and alerts show it, e.g. "2025 1st round pick (BOS)" with
        /// the original team's short city.
        /// </summary>
        public override string ToString()
        {
            string suffix = Round % 100 / 10 == 1 ? "th" : Round % 10 == 1 ? "st" : Round % 10 == 2 ? "nd" : Round % 10 == 3 ? "rd" : "th";
            return Year + " " + Round + suffix + " round pick (" + SportLeague.Instance.GetTeam(Original)?.ShortCity + ")";
        }
    }
}
