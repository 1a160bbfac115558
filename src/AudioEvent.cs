/// <summary>
/// Values start at 37, not 0. Inserting a member shifts the number of every member after it.
/// </summary>
public enum AudioEvent {

    /// <summary>
    /// Alguien quiere reproducir un efecto de sonido
    /// </summary>
    PLAY_SOUND_EFFECT = 37,

    /// <summary>
    /// Alguien quiere reproducir un efecto de sonido que es continuo
    /// </summary>
    PLAY_LOOPING_SOUND_EFFECT,

    /// <summary>
    /// Alguien quiere dejar de reproducir un efecto de sonido que es continuo
    /// </summary>
    STOP_LOOPING_SOUND_EFFECT,

    /// <summary>
    /// Alguien quiere reproducir una música
    /// </summary>
    PLAY_MUSIC,

    /// <summary>
    /// Alguien quiere dejar de reproducir una música
    /// </summary>
    STOP_MUSIC,
    /// <summary>
    /// This continues from STOP_MUSIC (41), so it is 42 and SET_PARAMETER is 48.
    /// </summary>
    WORLD_ROTATION_PARAMETER_FINAL_CHANGE,
    WORLD_ROTATION_PARAMETER_TEMP_CHANGE,
    PLAY_SOUND_EFFECT_DYNAMIC,
    STOP_SOUND_EFFECT_DYNAMIC,
    PLAY_LOOPING_SOUND_EFFECT_DYNAMIC,
    STOP_LOOPING_SOUND_EFFECT_DYNAMIC,
    SET_PARAMETER,

}
