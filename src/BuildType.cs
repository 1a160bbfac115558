public enum BuildType
{
    PRODUCTION,
    TEST,
    DEVELOP,
    /// <summary>
    /// PUBLISHER is set to 4, so value 3 is unused.
    /// </summary>
    PUBLISHER = 4
}
