/*
 * Connects a trigger portal to event bus traffic and to three inspector-set UnityEvents for focus,
 * loss of focus and entry. While focused, it passes the player's ready and unready states on as
 * portal events and turns the player's enter start into a request for the enter animation. Once
 * the enter animation finishes, onEnterPortal runs only if this portal still has focus, so other
 * portals on the same bus ignore it.
 */
using System;
using UnityEngine;

public class GenericPortalBehaviour : TriggerObject
{

    #region INSPECTOR VARIABLES
    [SerializeField]
    private UnityEngine.Events.UnityEvent onEnterPortal;

    [SerializeField]
    private UnityEngine.Events.UnityEvent onFocus;

    [SerializeField]
    private UnityEngine.Events.UnityEvent onLoseFocus;
    #endregion

    #region PRIVATE VARIABLES
    private bool alreadyUsed;
    #endregion

    #region OVERRIDEN METHODS
    /// <summary>
    /// Base focus handling runs before the inspector callbacks, so they see the updated state.
    /// </summary>
    public override void OnFocus ()
    {
        base.OnFocus();
        onFocus.Invoke();
    }

    public override void OnLoseFocus ()
    {
        base.OnLoseFocus();
        onLoseFocus.Invoke();
    }

    public override void Register ()
    {
        base.Register();
        GameEventManager.Instance.RegisterListener(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, this);
        GameEventManager.Instance.RegisterListener(PlayerEvent.ENTER_PORTAL_START, this);
        GameEventManager.Instance.RegisterListener(LevelEvent.ACTIVATE_MAIN_LEVEL, this);
    }

    public override void Unregister ()
    {
        base.Unregister();
        GameEventManager.Unregister(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, this);
        GameEventManager.Unregister(PlayerEvent.ENTER_PORTAL_START, this);
        GameEventManager.Unregister(LevelEvent.ACTIVATE_MAIN_LEVEL, this);
    }
    /// <summary>
    /// Reports whether the object is active in the scene hierarchy, which also requires its parents
    /// to be active.
    /// </summary>
    public bool IsListening ()
    {
        return gameObject.activeInHierarchy;
    }


    public override void OnEvent (Enum gameEvent, object sender = null)
    {

        // Checks focus, so the inspector action runs only for the portal the player actually used.
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
        {
            if (hasFocus)
            {
                onEnterPortal.Invoke();
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.READY_TO_INTERACT))
        {
            if (hasFocus)
            {
                GameEventManager.Instance.DispatchEvent(PortalEvent.READY_TO_INTERACT, this);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.UNREADY_TO_INTERACT))
        {
            if (hasFocus)
            {
                GameEventManager.Instance.DispatchEvent(PortalEvent.UNREADY_TO_INTERACT, this);
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_START))
        {
            if (hasFocus)
            {
                GameEventManager.Instance.DispatchEvent(PortalEvent.ANIMATE_ENTER_PORTAL, null);
            }
        }
    }

    #endregion

}
