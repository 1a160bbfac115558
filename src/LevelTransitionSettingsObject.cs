/*
 * Tuning asset for moving between levels, created from the Configuration/LevelTransition menu. It
 * holds per-axis curves for the level's translation, curves for the background's rotation and
 * translation, a middle-ground sprite set, and transition and fade-out times. It also holds
 * default positions, rotation speed, fog and desaturation values.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "LevelTransitionSettings", menuName = "Configuration/LevelTransition", order = 1)]
public class LevelTransitionSettingsObject : ScriptableObject
{
    public AnimationCurve levelTranslationCurveZ;
    public AnimationCurve levelTranslationCurveX;
    public AnimationCurve levelTranslationCurveY;

    [Space(5)]
    [Header("Background")]
    public AnimationCurve bgRotationCurve;
    public AnimationCurve bgTranslationCurve;
    [Space(4)]
    public MiddleGroundSprites middleGroundSprites;

    [Space(10)]
    [Header("Transition")]
    public float transitionTime = 1.0f;
    [Tooltip("Fadeout occours after the background is align with the level")]
    public float bgFadeOutTime = 0.4f;

    [Space(5)]
    [Header("Level")]
    [Tooltip("Distance the level will move in camera's direction")]
    public Vector3 finalLevelPosition = new Vector3(5, 5, 15);

    [Header("Default Positions")]
    [Tooltip("Backgroun main position in world coordinates")]
    public Vector3 mainPosition = new Vector3(0, 0, 72f);
    [Tooltip("Position where the secondary background stays hiden")]
    public Vector3 secondaryPosition = new Vector3(0, 110, 72);
    [Tooltip("Position where the background align with the current level")]
    public Vector3 bgFinalPosition = new Vector3(0, -0.5f, 42f);
    [Space(4)]
    [Tooltip("Default background rotation speed")]
    public float rotationSpeed = 1.0f;
    public float defaultFog = 0.508f;
    public float defaultDesaturation = 0.937f;
}
