/// <summary>
/// Three audio categories: sound effects, music and ambience.
/// </summary>
public enum AudioCathegory {
    SFX,
    MUSIC,
    AMBIENCE
}
