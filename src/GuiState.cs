/// <summary>
/// Screen the interface is on.
/// </summary>
public enum GuiState
{
    /// <summary>
    /// Nothing should be shown.
    /// </summary>
    Off,

    /// <summary>
    /// The tutorial should be shown.
    /// </summary>
    Tutorial,

    /// <summary>
    /// The player is on a selection screen, before the game.
    /// </summary>
    LevelSelection,

    /// <summary>
    /// The player is before level start.
    /// </summary>
    LevelStart,

    /// <summary>
    /// The player is playing a level.
    /// </summary>
    Level,

    /// <summary>
    /// The player finished a level by finding the goal.
    /// </summary>
    LevelGoal,

    /// <summary>
    /// The player died a before a level could be finished.
    /// </summary>
    LevelDeath,

    /// <summary>
    /// The player seen the outro.
    /// </summary>
    Outro
}
