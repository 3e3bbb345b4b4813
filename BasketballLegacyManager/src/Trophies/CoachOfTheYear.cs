/*
 * Awards Coach of the Year for the major league. Among employed major head coaches whose team
 * holds a playoff spot, it picks the one with the highest current-season points scaled by the
 * team's status.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class CoachOfTheYear : LegacyTrophy
    {
        public CoachOfTheYear(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "COTY";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            LegacyCoach coty = null;
            var winsPercent = 0.0f;
            foreach (var coach in SportLeague.Instance.CoachList.Where(x => x.Employed && x.GetEmployedRole() == (int)BasketballLegacyManager.Utils.CoachingRole.MajorHeadCoach))
            {
                var team = SportLeague.Instance.GetTeam(coach.TeamId);
                if (team.IsPlayoffSpot())
                {
                    // The weights favour teams expected to do worse: SuperTeam 0.9,
                    // PlayoffsContender 0.95, RefrainingFromTankingCandidate 1.05, RealTanker 1.1,
                    // and any other status 1. So 50 points on a RealTanker scores 55 and beats 60
                    // points on a SuperTeam, which scores 54.
                    var statusBoost = 1f;
                    switch (team.Status)
                    {
                        case Status.SuperTeam:
                            statusBoost = 0.9f;
                            break;
                        case Status.PlayoffsContender:
                            statusBoost = 0.95f;
                            break;
                        case Status.RefrainingFromTankingCandidate:
                            statusBoost = 1.05f;
                            break;
                        case Status.RealTanker:
                            statusBoost = 1.1f;
                            break;
                    }
                    var score = coach.GetCurrentSeasonStats().Points * statusBoost;
                    // The strict comparison keeps the earlier coach on a tie. Because the best
                    // score starts at 0, coty stays null if no coach qualifies or every score is
                    // 0, and SetTrophy then receives null.
                    if (score > winsPercent)
                    {
                        winsPercent = score;
                        coty = coach;
                    }
                }
            }
            SetTrophy(coty);
        }

        protected override string GetTrophyPoint()
        {
            return "";
        }
    }
}
