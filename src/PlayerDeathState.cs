using UnityEngine;
using System.Collections;

/// <summary>
/// Death sequence. The trigger, sound and shake fire at once. PLAYER_DEATH waits for the given
/// delay, and the level reset follows 1 real-time second after that.
/// </summary>
public class PlayerDeathState<T> : TetragonState<T> where T : IPlayer
{
    float delay;
    /// <summary>
    /// A delay of 0 dispatches PLAYER_DEATH after one coroutine yield, not in the same frame.
    /// </summary>
    public PlayerDeathState(float delay = 0)
    {
        this.delay = delay;
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        
        target.GetAnimator().SetTrigger(TetragonConstants.PlayerAnimations.DEATH);
        // The coroutine is hosted on the target, since a state object cannot run coroutines.
        target.StartCoroutine(target.WaitToWakeUp(5f));
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.PLAYER_DYING]);
        
        SceneRenderEventDispatcher.DispatchShakeEvent(5.0f, 0.1f);

        // The death event waits on scaled time, so a time scale of zero would stall it. The reset
        // that follows uses realtime.
        target.StartCoroutine(WaitDelayToCallDeath());
    }

    public IEnumerator WaitDelayToCallDeath()
    {
        yield return new WaitForSeconds(delay);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_DEATH, null);
        target.StartCoroutine(WaitToResetLevel());
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {
    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {

    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Use this function to send a message to this state, result means that
    /// the message has been processed (data type should be modified)
    /// </summary>
    public override bool OnMessage(TetragonMessage message)
    {
        // ANIMATION_ENDED is swallowed. There are no outgoing transitions, and only the level
        // reset leaves this state.
        switch (message.Message)
        {
            case TetragonMessageType.ANIMATION_ENDED:
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator WaitToFlash()
    {

        yield return new WaitForSecondsRealtime(0.2f);
        SceneRenderEventDispatcher.DispatchFlashEvent();
    }

    /// <summary>
    /// Realtime wait, so the reset still fires if the game time scale is paused.
    /// </summary>
    IEnumerator WaitToResetLevel()
    {
        yield return new WaitForSecondsRealtime(1f);
        GameEventManager.Instance.DispatchEvent(SceneEvent.RESET_LEVEL);
    }
}

/// <summary>
/// Passes every lifecycle call through to the base state.
/// </summary>
public class PlayerDyingCrushedState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerDyingCrushedState()
    {

    }
    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnFixedUpdate()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state goes offline, do cleanning
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
    }

    /* ************************************************** */
    /// <summary>
    /// Use this function to send a message to this state, result means that
    /// the message has been processed (data type should be modified)
    /// </summary>
    public override bool OnMessage(TetragonMessage message)
    {
        return base.OnMessage(message);
    }
}
