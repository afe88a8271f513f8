/// <summary>
/// How the player died: falling into a gap, or being stopped by an obstacle or spikes.
/// </summary>
public enum PlayerDeathType
{
    Falling,
    Overran
}
