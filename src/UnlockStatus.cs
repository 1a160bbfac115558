/// <summary>
/// The numbers are relied on: callers cast a bool's 0 or 1 to this enum.
/// </summary>
public enum UnlockStatus
{
    LOCKED = 0,
    UNLOCKED = 1
}
