/// <summary>
/// Boss events for opening its life bar and taking damage.
/// </summary>
public enum BossEvent
{
    OPEN_BOSS_LIFEBAR,
    BOSS_TAKE_DAMAGE
}
