using System;

namespace LegacyCore.Utils
{
    public enum ContractStatus
    {
        UFA,
        RFA,
        RFAQO,
        Unsigned,
        Signed
    }

    public enum TradeType
    {
        Selling,
        Salary,
        Normal,
        RFA,
        Minor
    }

    public enum StandingType
    {
        League,
        Wildcard,
        Division,
        Conference,
        Lottery
    }

    public enum TournamentStatus
    {
        Inactive,
        Started,
        Preliminary,
        Elimination,
        Ended
    }

    public enum ChallengeType
    {
        Cup
    }

    public enum PlayStyle
    {
        Offensive,
        Balanced,
        Defensive
    }

    /// <summary>
    /// Values run 0 to 4 in declared order; inserting a member shifts every later number.
    /// </summary>
    public enum Status
    {
        Rebuilding,
        Retooling,
        Pretender,
        Contender,
        Elite
    }

    public enum Handed
    {
        L,
        R
    }

    public enum NotifType
    {
        Alert,
        Trade
    }

    public enum Help
    {
        Ok,
        RosterMoveAddPlayer,
        TradeAddPlayer
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None.
    /// </summary>
    public enum ProgressionCurve
    {
        None,
        Early,
        Linear,
        Random,
        Plateau
    }

    /// <summary>
    /// Members take 0 upward in declared order, so FiveStar is 0 and OneStar is 8; a lower value
    /// means a higher rating, and reordering changes any stored or compared number.
    /// </summary>
    public enum Potential
    {
        FiveStar,
        FourHalfStar,
        FourStar,
        ThreeHalfStar,
        ThreeStar,
        TwoHalfStar,
        TwoStar,
        OneHalfStar,
        OneStar
    }
}
