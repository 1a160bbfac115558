/// <summary>
/// Build kinds. PUBLISHER is set to 4 explicitly, which is the same value its position would give
/// it.
/// </summary>
public enum BuildType
{
    PRODUCTION,
    TEST,
    DEVELOP,
    BASE,
    PUBLISHER = 4
}
