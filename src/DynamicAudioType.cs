/// <summary>
/// Player movement sounds: climbing, jumping, steps and landing.
/// </summary>
public enum DynamicAudioType {

    PLAYER_CLIMB_STEPS,
    PLAYER_CLIMB_BLOCK,
    PLAYER_CLIMB_EDGE,
    PLAYER_JUMPING,
    PLAYER_STEPS,
    PLAYER_TOUCHGROUND

}
