/*
 * Drives the player while it climbs an edge. On entry it starts the climb on the target and picks
 * a sound by edge height. Each frame and each animator move hand the work to the target's
 * climb-edge methods. On exit it snaps to the grid, turns input back on and announces that
 * climbing stopped. Messages can finish the climb, bring input back early, start a horizontal
 * tween, or switch the machine to idle, running, turning or death. Several movement notifications
 * are accepted with no action, so they count as handled while climbing.
 */
using UnityEngine;

public class PlayerClimbEdgeState<T> : TetragonState<T> where T : IPlayer
{
    public PlayerClimbEdgeState()
    {

    }

    /* ************************************************** */
    /// <summary>
    /// Handle when state enters, do necessary actions
    /// </summary>
    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.OnEnterClimbEdge();

        // Heights above 4 play the super jump sound, and heights of 4 or less play the
        // surface-dependent climb sound. For example, height 5 takes the first branch and height 4
        // the second. PlayerIdleState uses the same cut-off of 4 to choose between climbing an
        // edge and jumping.
        if (target.GetClimbEdgeHeight() > 4)
        {
            AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.SUPERJUMP_JUMP]);
        }
        else
        {
            // The surface comes from the shared player status object, not from the target, so it
            // is whatever that status holds at the moment of entry.
            AudioManager.Instance.ProcessDynamicSoundEffect(DynamicAudioType.PLAYER_CLIMB_EDGE, true, ScriptableObjectsCache.PLAYERGLOBALSTATUS.currentSurfaceClimbing);
        }
    }

    /* ************************************************** */
    public override void OnAnimatorMove()
    {
        target.OnClimbEdgeAnimatorMove();
    }

    /* ************************************************** */
    /// <summary>
    /// Do necessary running actions
    /// </summary>
    public override void OnUpdate()
    {
        target.OnUpdateClimbEdge();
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
        // Exit runs these steps unconditionally, so leaving the climb always snaps both axes and
        // enables input before the stop event goes out with the facing direction.
        target.SnapToGrid();
        target.SetInputEnabled(true);

        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_CLIMB_STOP, target.GetCurrentFacingDirection());
    }

    /* ************************************************** */
    /// <summary>
    /// Use this function to send a message to this state, result means that
    /// the message has been processed (data type should be modified)
    /// </summary>
    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            // These movement bookkeeping messages are consumed with no action, so senders see them
            // as handled during the climb.
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:
            {
                return true;
            }
            case TetragonMessageType.ON_CHANGE_DIRECTION:
            {
                return true;
            }
            case TetragonMessageType.ON_START_MOVING_PLAYER:
            {
                Direction direction = (Direction)message.ExtraInfo;
                return true;
            }
            case TetragonMessageType.ANIMATION_ENDED:
            {
                // What follows the finished climb animation is left to the target.
                target.OnClimbEdgeAnimationEnded();
                return true;
            }
            case TetragonMessageType.IDLE:
            {
                OnChangeState(new PlayerIdleState<T>());
                return true;
            }
            case TetragonMessageType.RUNNING:
            {
                OnChangeState(new PlayerRunningState<T>());
                return true;
            }
            case TetragonMessageType.ENABLE_INPUT:
            {
                // Input can return before the climb ends. Only the vertical axis is snapped here,
                // and OnExit later snaps both axes.
                target.SnapToGridVertically();
                target.SetInputEnabled(true);
                return true;
            }
            case TetragonMessageType.TURN_SIDE:
            {
                OnChangeState(new PlayerTurningSideState<T>());
                return true;
            }
            case TetragonMessageType.APPLY_HORIZONTAL_SPEED:
            {
                target.SetPotaTweenMoveToFacingEdge();
                return true;
            }
            case TetragonMessageType.ON_TOUCH_SPIKE:
            {
                OnChangeState(new PlayerDeathState<T>());
                break;
            }
        }
        return false;
    }
}
