public enum AudioParameterType {

    /// <summary>
    /// Value [0-1]
    /// 0: Cerca
    /// 1: Lejos
    /// </summary>
    DISTANCE,

    /// <summary>
    /// Value [0-1]
    /// 0.0: Estoy girando en dirección izquierda, lento
    /// 0.5: Estoy quieto
    /// 1.0: Estoy girando en dirección derecha, lento
    /// </summary>
    WORLD_ROTATION_VALUE,
    /// <summary>
    /// Unlike the two members above, PITCH and INTENSITY have no value range given.
    /// </summary>
    PITCH,
    INTENSITY,

}
