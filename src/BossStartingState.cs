/*
 * Plays the boss intro: it arms the timer with the phase's startTime, fires onStartEvent,
 * dispatches one scene shake 2.5 seconds in and goes idle when time runs out.
 */
using UnityEngine;

public class BossStartingState : BossTimedState
{
    PotaTween tween;
    bool shaked;

    public BossStartingState()
    {
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);
        SetLifeTime(target.GetCurrentPhaseConfiguration().startTime);
        target.GetVisualEffects().onStartEvent.Invoke();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // shaked makes the shake fire once; if startTime is 2.5 or less, the timer stops first and
        // the shake never fires.
        if(currentTime > 2.5f && !shaked)
        {
            shaked = true;
            SceneShakeEventData e = new SceneShakeEventData();
            e.time = 0.8f;
            e.strength = 3;
            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.SHAKE, e);
        }
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnFinishedTime()
    {
        OnChangeState(new BossIdleState());
    }
}
