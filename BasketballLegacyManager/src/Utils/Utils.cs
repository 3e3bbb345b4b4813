/*
 * Enumerations for game events, coaching roles, player types, positions and roles. Many members
 * are aliases assigned to an earlier member, so several names share one underlying number and
 * compare equal.
 */
namespace BasketballLegacyManager.Utils
{
    public enum GameEventType
    {
        /// <summary>
        /// FieldGoal and both of its aliases are 0, ThreeFieldGoal is 1 and FreeThrow is 2. Each
        /// alias compares equal to the member it is assigned to.
        /// </summary>
        FieldGoal,
        TwoFieldGoal = FieldGoal,
        TwoPointFieldGoalMade = FieldGoal,
        ThreeFieldGoal,
        ThreePointFieldGoalMade = ThreeFieldGoal,
        FreeThrow,
        FreeThrowMade = FreeThrow
    }

    public enum CoachingRole
    {
        MajorHeadCoach, HeadCoach = MajorHeadCoach, HEAD_COACH = MajorHeadCoach, Head = MajorHeadCoach,
        MajorAssistantCoach, AssistantCoach = MajorAssistantCoach, ASSISTANT_COACH = MajorAssistantCoach,
        Assistant = MajorAssistantCoach, Associate = MajorAssistantCoach,
        MinorHeadCoach, MinorLeagueCoach = MinorHeadCoach,
        /// <summary>
        /// TRAINER has no explicit value, so it takes the previous member's value plus one.
        /// MinorLeagueCoach is 2, which makes TRAINER 3.
        /// </summary>
        TRAINER
    }

    public enum PlayerType { SHT, Average = SHT, VETERAN = SHT, PLM, Simple = PLM, NORMAL = PLM, DEF, Complex = DEF, CHAMPION = DEF }
    /// <summary>
    /// Because the aliases share values (for example, Coach and Remplacant equal PG, which is 0), a
    /// switch or comparison on Position cannot tell them apart. The five distinct values run from
    /// PG = 0 to C = 4.
    /// </summary>
    public enum Position {PG, POINT = PG, POINT_GUARD = PG, PointGuard = PG, Coach = PG, Remplacant = PG,
        SG, SHOOTING = SG, SHOOTING_GUARD = SG, ShootingGuard = SG, LW = SG,
        SF, SMALL = SF, SMALL_FORWARD = SF, SmallForward = SF, G = SF,
        PF, POWER = PF, POWER_FORWARD = PF, PowerForward = PF, RW = PF,
        C, CENTER = C, Center = C, D = C };

    /// <summary>
    /// No values are assigned, so the members run from 0 to 4 in declaration order, from Superstar
    /// = 0 to Minor = 4.
    /// </summary>
    public enum Role { Superstar, Elite, Starter, Bench, Minor };
}
