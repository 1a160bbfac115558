/*
 * Broadcasts START_LEVEL_TRANSITION through the global GameEventManager whenever its public method
 * is called.
 */
using UnityEngine;

public class LevelTransitionCaller : MonoBehaviour
{
    public void DispatchLevelTransitionEvent()
    {
        GameEventManager.Instance.DispatchEvent(SceneEvent.START_LEVEL_TRANSITION);
    }
}
