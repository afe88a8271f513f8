/// <summary>
/// Reports a level's end: whether the goal was reached and whether it was the last level.
/// </summary>
public delegate void LevelEndEventHandler(int levelId, bool goalReached, bool wasFinalLevel);
