/*
 * A serializable UnityEvent carrying a Direction, so it can be wired in the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class DirectionEvent : UnityEvent<Direction> {
    
}
