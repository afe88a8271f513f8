/// <summary>
/// Phases a boulder can be in, from waiting through rolling away.
/// </summary>
public enum BoulderState
{
    Wait,
    RollIn,
    Roll,
    Rollout,
    RollAway
}
