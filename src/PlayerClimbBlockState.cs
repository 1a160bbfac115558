/*
 * Drives the player climbing onto a block. Entering starts the climb, plays the climb sound for
 * the current surface, applies focus and clears the early-transition flag. Animator moves and
 * per-frame updates are delegated to the target. Messages end the climb into idle, running,
 * turning or death. Exiting snaps the player to the grid, only vertically if an early transition
 * was flagged, then re-enables input and removes focus.
 */
using UnityEngine;

public class PlayerClimbBlockState<T> : TetragonState<T> where T : IPlayer 
{

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.OnEnterClimbBlock();
        
        AudioManager.Instance.ProcessDynamicSoundEffect(DynamicAudioType.PLAYER_CLIMB_BLOCK, true, ScriptableObjectsCache.PLAYERGLOBALSTATUS.currentSurfaceClimbing);

        target.ApplyFocus();
        // Cleared on entry, so OnExit does the full snap unless the flag is set again during the
        // climb.
        target.SetEarlyTransition(false);
    }

    public override void OnAnimatorMove()
    {
        target.OnClimbBlockAnimatorMove();
    }
    public override void OnUpdate()
    {
        target.OnUpdateClimbBlock();
    }


    public override void OnFixedUpdate() { }

    public override void OnExit()
    {
        // After an early transition, only the vertical position is snapped, and the horizontal
        // position stays as the movement left it.
        if (target.GetEarlyTransition())
        {
            target.SnapToGridVertically();
        }
        else
        {
            target.SnapToGrid();
            
        }
       
        target.SetInputEnabled(true);
        target.RemoveFocus();
    }


    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            // Finish, direction-change and start movement messages all return true without
            // changing state, so input cannot redirect the player mid-climb.
            case TetragonMessageType.ON_FINISH_MOVING_PLAYER:

                return true;

            case TetragonMessageType.ON_CHANGE_DIRECTION:

                return true;
                
            case TetragonMessageType.ON_START_MOVING_PLAYER:
                var direction = (Direction)message.ExtraInfo;

                if (target.GetCurrentFacingDirection() == direction)
                {
                }
                return true;
                
            case TetragonMessageType.TURN_SIDE:
                OnChangeState(new PlayerTurningSideState<T>());
                return true;

     

            case TetragonMessageType.ANIMATION_ENDED:
                target.OnClimbBlockAnimationEnded();
                return true;
            
            case TetragonMessageType.IDLE:
                OnChangeState(new PlayerIdleState<T>());
                return true;
            case TetragonMessageType.RUNNING:
                OnChangeState(new PlayerRunningState<T>());
                return true;
            case TetragonMessageType.ENABLE_INPUT:
                // A vertical snap comes before input is enabled again, while the climb state is
                // still active.
                target.SnapToGridVertically();
                    
                target.SetInputEnabled(true);
                return true;

            case TetragonMessageType.APPLY_HORIZONTAL_SPEED:
                target.SetPotaTweenMoveToFacingEdge();
                return true;
            // Death is entered with 0f and leaves the switch through break, so this case returns
            // false, unlike the others.
            case TetragonMessageType.ON_TOUCH_SPIKE:
                OnChangeState(new PlayerDeathState<T>(0f));
                break;
            
        }
        return false;
    }



}
