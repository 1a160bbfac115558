/*
 * Static helpers that package scene render parameters into payloads and send them through the
 * shared GameEventManager under SceneRenderEvent keys, so callers need no reference to any
 * listener.
 */
using UnityEngine;

public static class SceneRenderEventDispatcher
{
    public static void DispatchFlashEvent()
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.FLASH);
    }

    public static void DispatchFocusEvent(float magnigication, Vector3 position)
    {
        // Focus always uses a fixed 0.8 duration and no ease curve.
        SceneFocusEventData eventData = new SceneFocusEventData()
        {
            magnification = magnigication,
            position = position,
            duration = 0.8f,
            ease = null
        };
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.FOCUS, eventData);
    }

    public static void DispatchResetZoomEvent()
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_ZOOM);
    }

    public static void DispatchZoomEvent(float zoom)
    {
        // Zoom sets no position, so that field keeps its default value; the duration is fixed at
        // 1.
        SceneFocusEventData focusEventData = new SceneFocusEventData();
        focusEventData.magnification = zoom;
        focusEventData.duration = 1;
        focusEventData.ease = null;
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ZOOM, focusEventData);
    }

    public static void DispatchResetRotationEvent(float duration)
    {
        // The float duration is boxed as the argument, so listeners must unbox it as a float.
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_ROTATION_ANIMATION, duration);
    }

    public static void DispatchChangeRotationEvent(float rotation)
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.CHANGE_ROTATION, rotation);
    }

    /// <summary>
    /// This overload takes no duration and dispatches the separate RESET_ROTATION event with no
    /// argument.
    /// </summary>
    public static void DispatchResetRotationEvent()
    {
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_ROTATION);
    }

    public static void DispatchShakeEvent(float shakeStrenght, float shakeDuration)
    {
        SceneShakeEventData eventData = new SceneShakeEventData()
        {
            strength = shakeStrenght,
            time = shakeDuration
        };
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.SHAKE, eventData);
    }

    public static void DispatchFollowtargetEvent(Transform target)
    {
        // Passes the Transform itself as the argument.
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.FOLLOW_TARGET, target);
    }
}
