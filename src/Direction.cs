/// <summary>
/// Four directions plus NONE at -1, so DOWN starts at 0 and LEFT is 3.
/// </summary>
public enum Direction
{
    NONE = -1,
    DOWN,
    UP,
    RIGHT,
    LEFT
}
