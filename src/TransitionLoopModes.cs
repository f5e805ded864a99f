/// <summary>
/// Selects how a transition loops: once, repeated, or ping-pong, with fixed integer values.
/// </summary>
public enum TransitionLoopModes
{
    PlayOnce = 0,
    Repeat = 1,
    PingPong = 2
}
