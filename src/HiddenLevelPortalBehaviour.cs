/*
 * Moves the player between the main and hidden levels through a trigger portal. On focus it makes
 * the looping steps sound call. It then either runs the base focus, which leads to the player's
 * enter flow, or sends the level switch at once and marks itself focused. The level switch goes
 * out as ACTIVATE_HIDDEN_LEVEL or ACTIVATE_MAIN_LEVEL depending on goToHiddenLevel. A portal into
 * the hidden level marks itself used when entering starts and refuses focus from then on.
 * ClosePortal shuts the portal down for good by removing its BoxCollider2D.
 */
using UnityEngine;

public class HiddenLevelPortalBehaviour : TriggerObject
{

    #region INSPECTOR VARIABLES

    [SerializeField]
    private bool goToHiddenLevel = true;

    [SerializeField]
    private bool playPlayerAnimation = true;

    [SerializeField]
    private bool considerRotation = true;

    [SerializeField]
    private GameObject player;

    [SerializeField]
    private GameObject cinematicTrigger;
    #endregion

    #region PRIVATE VARIABLES
    /// <summary>
    /// Captured in Awake, which runs before OnEnable, so it is set before the first restore.
    /// </summary>
    private Vector2 playerInitialPosition;
    private bool alreadyUsed;
    #endregion

    #region PRIVATE METHODS
    protected override void Awake ()
    {
        base.Awake();
        if (player)
        {
            playerInitialPosition = player.transform.position;
        }
    }

    private void OnEnable ()
    {
        // For a portal back to the main level, each enable puts the player back where it stood at
        // Awake.
        if (player && !goToHiddenLevel)
        {
            player.transform.position = playerInitialPosition;
        }
    }

    protected override bool CompareRotation (Transform other)
    {
        if (considerRotation)
        {
            return base.CompareRotation(other);
        }

        // With considerRotation off, the player's orientation is accepted in every case.
        return true;
    }

    private void OnAnimationFinished ()
    {
        if (goToHiddenLevel)
        {
            GameEventManager.Instance.DispatchEvent(LevelEvent.ACTIVATE_HIDDEN_LEVEL);
        }
        else
        {
            GameEventManager.Instance.DispatchEvent(LevelEvent.ACTIVATE_MAIN_LEVEL);
        }
    }

    #endregion

    #region OVERRIDEN METHODS
    public override void OnFocus ()
    {
        // Once a hidden-level entry has started, focus is refused from then on.
        if (alreadyUsed)
            return;
        AudioManager.Instance.ProcessLoopingDynamicSoundEffect(DynamicAudioType.PLAYER_STEPS, false, SurfaceType.NONE);
        if (playPlayerAnimation)
        {
            base.OnFocus();
        }
        else
        {
            OnAnimationFinished();
            // Set directly because base.OnFocus is skipped on this path.
            hasFocus = true;
        }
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
    public bool IsListening ()
    {
        return gameObject.activeInHierarchy;
    }


    public override void OnEvent (System.Enum gameEvent, System.Object sender = null)
    {
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
        {
            if (hasFocus)
            {
                OnAnimationFinished();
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
                // Only the portal into the hidden level becomes single-use; the return portal can
                // be entered again.
                if (goToHiddenLevel)
                {
                    alreadyUsed = true;
                }

                GameEventManager.Instance.DispatchEvent(PortalEvent.ANIMATE_ENTER_PORTAL, null);
            }
        }
    }

    public void ClosePortal ()
    {
        SceneRenderEventDispatcher.DispatchResetZoomEvent();
        if (cinematicTrigger)
        {
            cinematicTrigger.SetActive(true);
        }
        OnLoseFocus();
        GameEventManager.Instance.DispatchEvent(PlayerEvent.EXIT_LEVER_INTERACTION_ANIMATION, null);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.MODEL_RENDER_RESET, null);
        // Removing the collider stops further trigger callbacks from this portal.
        Destroy(GetComponent<BoxCollider2D>());
    }

    #endregion

}
