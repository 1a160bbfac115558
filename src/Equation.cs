namespace Ease
{
    /// <summary>
    /// The easing curves a PotaTween can use. Several names are spelled two ways in the game and
    /// share one curve (for example Linear and LINEAR, OutCubic and EaseOutCubic); see
    /// EquationCurves for the formulas.
    /// </summary>
    public enum Equation
    {
        Linear,
        LINEAR,
        SmoothStep,
        LINEAR_TO_EASE_OUT,

        EaseInQuad,
        QUADIN,
        OutQuad,

        CUBIC_EASE_IN,
        EaseInCubic,
        OutCubic,
        EaseOutCubic,
        InOutCubic,

        QuartIn,
        QuartOut,
        EaseOutQuart,

        SINE_IN,
        SINE_IN_OUT,

        EaseInExpo,

        CircOut,
        CIRCULAR_EASE_OUT,
        IN_OUT_CIRC,

        EASE_IN_BACK,
        BackOut,

        ELASTIC_OUT,
        EaseOutElastic,

        BounceOut,
        SpringOut
    }
}
