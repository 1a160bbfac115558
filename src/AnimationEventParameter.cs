/*
 * Two string constants used as animation event parameter values.
 */
using UnityEngine;

public class AnimationEventParameter {

    public const string DROP_STEP = "DropStep";
    public const string WALL_BUMP = "WallBump";
}
