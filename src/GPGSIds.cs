/// <summary>
/// Holds a constant string identifier for the welcome achievement.
/// </summary>
public static class GPGSIds
{
    public const string achievement_welcome = "ACHIEVEMENT_ID_PLACEHOLDER"; // Welcome!
}
