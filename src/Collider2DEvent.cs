/*
 * A serializable UnityEvent carrying a Collider2D, so trigger handlers can be wired in the
 * Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class Collider2DEvent : UnityEvent<UnityEngine.Collider2D> {

}
