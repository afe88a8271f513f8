/// <summary>
/// Animation poses the level renderer draws for the player.
/// </summary>
public enum PlayerAnimation
{
    Standing,
    Starting,
    Running,
    Sliding,
    JumpingOrFalling,
    DeadFalling,
    DeadColliding
}
