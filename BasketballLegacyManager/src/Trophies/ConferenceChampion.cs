/*
 * A major-league conference title keyed by a conference id, which is kept in Metadata and built
 * into ShortDesc (id 1 gives "1CC"). Award does nothing, and only a team can win. The winner is
 * the team whose id is last in WinnerList, and with an empty list Last throws.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class ConferenceChampion : LegacyTrophy
    {
        public ConferenceChampion(int conferenceId, string name, string description) : base(name, description)
        {
            Metadata = conferenceId;
            AwardType = AwardType.Team;
            ShortDesc = conferenceId + "CC";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
        }

        protected override string GetTrophyPoint()
        {
            return "";
        }

        protected override LegacyCoach GetWinnerCoach()
        {
            return null;
        }

        protected override Athlete GetWinnerPlayer()
        {
            return null;
        }

        protected override LegacyTeam GetWinnerTeam()
        {
            return SportLeague.Instance.GetTeam(WinnerList.Last());
        }
    }
}
