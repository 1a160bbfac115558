/*
 * Dispatches ON_TOUCH_SPIKE whenever any collider enters this object's 2D trigger.
 */
using UnityEngine;

public class SpikeBehaviour : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ON_TOUCH_SPIKE);
    }
}
