using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// The calendar of the league year. DayList is ordered by id with no gaps, so a day's position
    /// in the list is its id minus the first id. DayId is the id of Today.
    /// </summary>
    [Serializable]
    public class LegacyDayManager
    {
        public LegacyDayManager()
        {
            DayList = new List<LegacyDay>();
        }

        public LegacyDay Today { get; set; }
        public List<LegacyDay> DayList { get; set; }
        public int DayId { get; set; }
    }
}
