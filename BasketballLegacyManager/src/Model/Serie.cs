/*
 * Series between two teams that, when a result is set, stamps the team's stats and each non-null
 * coach's current-season stats with the TeamResult for round + 1, so round 0 stores value 1.
 */
using System;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
	[Serializable]
	public class Serie : LegacySerie
	{
		public Serie(LegacyTeam h, LegacyTeam l, bool f, DateTime start, int round) : base(h, l, f, start, round)
		{
			
		}

		protected override void SetTeamResult (LegacyTeam team, int round)
		{
			(team.Stats as TeamStats).Result = (TeamResult)(round + 1);
			foreach (var coach in team.Coaches.Where(x => (x != null)))
			{
				(coach.GetCurrentSeasonStats() as CoachStats).Result = (TeamResult)(round + 1);
			}
		}
	}
}
