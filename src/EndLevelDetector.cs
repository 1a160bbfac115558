/*
 * Any collider entering the trigger dispatches RECORD_TIME with no payload.
 */
using UnityEngine;

public class EndLevelDetector : MonoBehaviour
{
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        GameEventManager.Instance.DispatchEvent(LevelEvent.RECORD_TIME, null);
    }
}
