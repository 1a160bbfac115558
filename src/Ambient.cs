/// <summary>
/// Enumerado que contiene los diferentes ambientes de la progresión del jugador
/// </summary>
public enum Ambient
{
    /// <summary>
    /// FRUITFUL_FOREST is 0 and ANCIENT_STONES is 3; reordering renumbers them.
    /// </summary>
    FRUITFUL_FOREST,
    GNIK_CASTLE,
    NIGHT_FOREST,
    ANCIENT_STONES
}
