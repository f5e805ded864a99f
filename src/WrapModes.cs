/// <summary>
/// Two wrap behaviors, Restore and Clamp, pinned to the integer values 0 and 1.
/// </summary>
public enum WrapModes
{
    Restore = 0,
    Clamp = 1
}
