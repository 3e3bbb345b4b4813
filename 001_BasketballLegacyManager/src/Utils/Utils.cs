namespace BasketballLegacyManager.Utils
{
    /// <summary>
    /// With no explicit values, the first member is the default, so an unset GameEventType reads as
    /// FieldGoal.
    /// </summary>
    public enum GameEventType
    {
        FieldGoal,
        ThreeFieldGoal,
        FreeThrow
    }

    public enum CoachingRole
    {
        MajorHeadCoach, MajorAssistantCoach, MinorHeadCoach
    }

    /// <summary>
    /// Members are numbered by position, so reordering changes stored values.
    /// </summary>
    public enum PlayerType { SHT, PLM, DEF }
    public enum Position {PG, SG, SF, PF, C };

    public enum Role { Superstar, Elite, Starter, Bench, Minor };
}
