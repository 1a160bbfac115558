/*
 * Lets a cutscene snap objectToMove to a given target's world position.
 */
using UnityEngine;
public class CinematicCallbackPlacer : PlayableCallBack
{
    public Transform objectToMove;

    public void SetPosition(Transform target)
    {
        objectToMove.position = target.position;
    }
}
