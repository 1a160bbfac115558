/*
 * Keeps the player on the cinematic animator controller until a fixed-update check finds the
 * cinematic over, then goes to idle; exit restores the default controller and plays the idle loop.
 */
using UnityEngine;


public class PlayerCinematicState<T> : TetragonState<T> where T : IPlayer
{

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        target.UsingCinematicAnimatorController();
        
    }

    public override void OnFixedUpdate()
    { 
        if(!target.IsOnCinematic())
        {
            OnChangeState(new PlayerIdleState<T>());
        }   
    }

    public override void OnExit()
    {
       target.UsingDefaultAnimatorController();
       target.GetAnimator().Play("Idle_Breathing_loop");
    }
}
