/*
 * Holds string names for animation events. The first seven are const and are inlined into callers
 * at compile time; the last two are static fields that can be reassigned at runtime.
 */
using UnityEngine;

public class AnimationEventName {
    public const string ANIMATION_ENDED = "AnimationEnded";
    public const string APPLY_GRAVITY  = "ApplyGravity";
    public const string APPLY_HORIZONTAL_SPEED = "ApplyHorizontalSpeed";
    public const string ENABLE_INPUT = "EnableInput";
    public const string TURN_SIDE = "TurnSide";
    public const string START_ENTERING_PORTAL = "StartEnteringPortal";
    public const string FINISHED_ENTERING_PORTAL = "FinishedEnteringPortal";

    //Test Animations
    public static string TOUCH_LANTERN = "OnTouchLantern";
    public static string TAKING_LANTERN_START = "OnTakingLanternStart";
}
