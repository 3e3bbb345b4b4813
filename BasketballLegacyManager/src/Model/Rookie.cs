/*
 * Models a basketball draft prospect, adding position, player type and offense and defense ratings
 * to the shared rookie base. The scouting tier decides which attributes the Visible properties
 * reveal. Load and GetLoadString read and write the same four extra fields after the base ones.
 * The contract, cap, retirement and progression overrides return zero, null or false, or do
 * nothing, so a prospect carries no cost and rejects offers, and ToPlayer builds a Player from the
 * prospect when it is drafted.
 */
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Linq;

namespace BasketballLegacyManager.Model
{

    [Serializable]
    public class Rookie : LegacyRookie
    {
        public const int OFFENSE = 0;
        public const int DEFENSE = 1;
        public Position Position { get; set; }
        public int Offense { get; set; }
        public int Defense { get; set; }
        public int OriginalOffense { get; set; }
        public int OriginalDefense { get; set; }
        /// <summary>
        /// Each Visible property returns -1, meaning hidden, when the scouting Tier is below its
        /// threshold, and returns the real value otherwise; the empty setters discard any
        /// assignment. Type and handedness need a tier of at least 1, while the other attributes
        /// need the named scouting levels.
        /// </summary>
        public int VisiblePlayerType { get { if (Tier < 1) return -1; return (int)PlayerType; } set { } }
        public int VisibleHandeness { get { if (Tier < 1) return -1; return (int)Handed; } set { } }
        public int VisibleMotivation { get { if (Tier < (int)LegacyScoutLevel.GOOD) return -1; return (int)Motivation; } set { } }
        public int VisibleDiscipline { get { if (Tier < (int)LegacyScoutLevel.GOOD) return -1; return (int)Discipline; } set { } }
        public int VisibleInjury { get { if (Tier < (int)LegacyScoutLevel.VERY_GOOD) return -1; return (int)Math.Floor(Health); } set { } }
        public int VisibleProjectionOverall { get { if (Tier < (int)LegacyScoutLevel.EXCELLENT) return -1; return ProjectedOverall; } set { } }
        /// <summary>
        /// These show OriginalOffense and OriginalDefense, not the current Offense and Defense
        /// ratings.
        /// </summary>
        public int VisibleOffense { get { if (Tier < (int)LegacyScoutLevel.PRETTY_GOOD) return -1; return OriginalOffense; } set { } }
        public int VisibleDefense { get { if (Tier < (int)LegacyScoutLevel.PRETTY_GOOD) return -1; return OriginalDefense; } set { } }
        public bool VisibleRealStats { get { return Tier >= (int)LegacyScoutLevel.VERY_GOOD; } set { } }
        public int OffenseRange { get; set; }
        public int DefenseRange { get; set; }

        public PlayerType PlayerType { get; set; }

        public Rookie(string content) : base(content)
        {
        }

        public Rookie() : base()
        {
        }

        public Rookie(int id, string firstName, string lastName, Position position, PlayerType playerType, Handed handed, Potential potential, Motivation motivation, int offense, int defense, LegacyContract contract, DateTime datetime, int height, int weight, Country country, DraftClass dc, float health, int year, int maxOverall, int favoriteNumber, Motivation discipline) : base(id, firstName, lastName, handed, potential, motivation, contract, datetime, height, weight, country, dc, health, year, maxOverall, favoriteNumber, discipline)
        {
            Offense = offense;
            Defense = defense;
            // Integer division truncates before the multiply, so a rating of 67 becomes 60 and 70
            // stays 70.
            OffenseRange = (Offense / 10) * 10;
            DefenseRange = (Defense / 10) * 10;
            Position = position;
            PlayerType = playerType;
            // Ratings, ranges, position and type are all assigned before Constructor() is called,
            // so their values are already in place when it runs.
            Constructor();
        }

        /// <summary>
        /// Reads four fields after the base offset, in the order Position, PlayerType, Offense,
        /// Defense, which must match the order GetLoadString writes them. The ranges are not
        /// serialized, so they are recomputed from the loaded ratings. The returned offset points
        /// past these fields.
        /// </summary>
        protected override (int, string[]) Load(string content)
        {
            var ret = base.Load(content);
            var data = ret.Item2;
            var offset = ret.Item1;
            Position = (data[offset++] as string).GetPosition();
            PlayerType = (data[offset++] as string).GetPlayerType();
            Offense = Convert.ToInt32(data[offset++]);
            Defense = Convert.ToInt32(data[offset++]);
            OffenseRange = (Offense / 10) * 10;
            DefenseRange = (Defense / 10) * 10;
            SetPlayingCountry();
            return (offset, data);
        }

        /// <summary>
        /// Appends the four fields to the base string, each after the league's separator; changing
        /// their order or count breaks Load.
        /// </summary>
        public override string GetLoadString()
        {
            string content = base.GetLoadString();

            string sep = SportLeague.Instance.SEPARATOR;
            var data = new System.Collections.Generic.List<object>()
            {
                Position.ToString(),
                PlayerType.ToString(),
                Offense,
                Defense
            };
            for (int i = 0; i < data.Count; i++)
                content += sep + data[i].ToString();

            return content;
        }

        /// <summary>
        /// Adds a stats record only when none exists for the same league, team, type and season, so
        /// repeated calls never create duplicates.
        /// </summary>
        public override void AddStat(LeagueId league, int teamId, StatType type, int season)
        {
            if (CareerStats.Count(x => x.League == league && x.Team == teamId && x.Type == type && x.Season == season) == 0)
            {
                CareerStats.Add(new PlayerStats(league, teamId, type, season, Id));
            }
        }

        public override void ChangeAttributes(int by)
        {
        }

        public override void ChangeAttributesBoost(int by)
        {
        }

        /// <summary>
        /// Every contract offer is rejected, and the cap and salary methods below all report zero.
        /// </summary>
        public override Response ContractOffer(LegacyContract contract, LegacyTeam team)
        {
            return Response.Reject;
        }

        public override int GetCapWeight()
        {
            return 0;
        }

        public override float GetDailyCapHit()
        {
            return 0;
        }

        public override int GetMoneyFromYear(int year)
        {
            return 0;
        }

        public override float GetOffRosterCapHit()
        {
            return 0;
        }

        public override float GetOnRosterCapHit()
        {
            return 0;
        }

        public override string GetPositionString()
        {
            return Position.GetString();
        }

        public override int GetRemainingAskingCapHit()
        {
            return 0;
        }

        public override int GetRemainingCapHit()
        {
            return 0;
        }

        public override int GetRemainingCapHit(int salary)
        {
            return 0;
        }

        /// <summary>
        /// A prospect produces no retired record, and Retire below reports false.
        /// </summary>
        public override LegacyRetired GetRetired()
        {
            return null;
        }

        public override bool HasRetiredNumberRequirement(LegacyTeam team)
        {
            return false;
        }

        public override bool MidYearExtensionEligible()
        {
            return false;
        }

        public override object Reorientation()
        {
            return null;
        }

        public override bool Retire()
        {
            return false;
        }

        /// <summary>
        /// Passes the rookie's identity, ratings and draft tuple to a new Player and hands over the
        /// same CareerStats and History. It then asks for a contract and carries over the
        /// progression settings, the original potential and motivation, and the face id, marking
        /// the face to be generated.
        /// </summary>
        public override Athlete ToPlayer(int teamId, (int, int, int, int, int) drafted)
        {
            Player p = new Player(Id, FirstName, LastName, Nationality, Birthday, Height, Weight, Handed, Potential, Motivation, Contract, drafted, Health, FavoriteNumber, Discipline, Position, PlayerType, Offense, Defense)
            {
                TeamId = teamId,
                CareerStats = CareerStats,
                History = History
            };
            p.GetAskContract();
            p.NaturalProgression = NaturalProgression;
            p.MaxOverall = MaxOverall;
            p.ProgressionCurve = ProgressionCurve;
            p.PotentialProgression = PotentialProgression;
            p.MotivationProgression = MotivationProgression;
            p.OriginalPotential = Potential;
            p.OriginalMotivation = Motivation;
            p.NeedGeneratedFace = true;
            p.FaceId = FaceId;
            return p;
        }

        protected override bool CanReceiveContractOffer()
        {
            return false;
        }

        /// <summary>
        /// Maps an overall to a potential label by bands: up to 75 Underwhelming, 76-79 Good, 80-83
        /// VeryGood, 84-87 Outstanding, 88-92 GenerationalPlayer, and 93 or more
        /// FutureAllTimeGreat. The bands cover every integer, so the Normal default is never
        /// returned; 85, for example, gives Outstanding.
        /// </summary>
        protected override Potential GetGoodness(int overall)
        {
            Potential temp = Potential.Normal;

            if (overall <= 75)
            {
                temp = Potential.Underwhelming;
            }
            else if (overall >= 76 && overall <= 79)
            {
                temp = Potential.Good;
            }
            else if (overall >= 80 && overall <= 83)
            {
                temp = Potential.VeryGood;
            }
            else if (overall >= 84 && overall <= 87)
            {
                temp = Potential.Outstanding;
            }
            else if (overall >= 88 && overall <= 92)
            {
                temp = Potential.GenerationalPlayer;
            }
            else if (overall >= 93)
            {
                temp = Potential.FutureAllTimeGreat;
            }

            return temp;
        }

        /// <summary>
        /// Averages the two ratings, and Convert.ToInt32 rounds halves to the even number. So 73
        /// and 76 give 74.5, reported as 74, while 75 and 76 give 75.5, reported as 76.
        /// </summary>
        protected override int GetOverall()
        {
            return Convert.ToInt32((Offense + Defense) * 0.5f);
        }

        protected override void ProgressionAugmentation()
        {
        }

        protected override LegacyContract SetAskContract()
        {
            return null;
        }

        public override string GetShortPositionString()
        {
            return Position.ToString();
        }

        public override int GetPosition()
        {
            return (int)Position;
        }

        public override int GetPlayerType()
        {
            return (int)PlayerType;
        }

        public override string GetShortPlayerTypeString()
        {
            return PlayerType.ToString();
        }

        public override string GetPotentialString()
        {
            return Potential.GetString();
        }

        public override string GetPlayerTypeString()
        {
            return PlayerType.GetString();
        }

        public override int GenerateFavoriteNumber()
        {
            return SportLeague.Instance.Generator.Next(0, 100);
        }

        /// <summary>
        /// Always reports the bench role.
        /// </summary>
        public override int GetRole()
        {
            return (int)Role.Bench;
        }

        public override void SetContractStatus()
        {
            ContractStatus = ContractStatus.NotFreeAgent;
        }

        protected override bool SetRookieStatus()
        {
            return true;
        }

        /// <summary>
        /// Only the offense rating id returns Offense; any other id, valid or not, returns Defense.
        /// </summary>
        public override float GetRating(int rating)
        {
            if (rating == (int)Rating.OFFENSE)
                return Offense;
            return Defense;
        }

        /// <summary>
        /// Prospects are never championship eligible.
        /// </summary>
        public override bool IsChampionEligible(LeagueId league, LegacyTeam team)
        {
            return false;
        }

        public override int GetPotential()
        {
            return (int)Potential;
        }

        public override int GetMotivation()
        {
            return (int)Motivation;
        }

        public override int GetMaxContractLength(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null)
        {
            return 0;
        }

        public override int GetMaxContractSalary(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null)
        {
            return 0;
        }

        public override void SetRole()
        {
        }

        public override void OnContractSigned()
        {
        }

        public override void OnBecomingFreeAgent()
        {
        }
    }
}
