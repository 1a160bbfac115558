/*
 * Base for boss states with a countdown. SetLifeTime arms it, and OnUpdate adds the frame time,
 * calls DelayedEndEvent once when delayEndEventTime remains and calls OnFinishedTime once on
 * expiry.
 */
using UnityEngine;

public abstract class BossTimedState : TetragonState<IBoss>
{
    protected float lifeTime;
    protected float currentTime;

    protected float delayEndEventTime;

    protected bool firedEndEvent = false;

    protected BossTimedState() : base()
    {
    }

    protected void SetLifeTime(float time)
    {
        lifeTime = time;
        currentTime = 0;
    }

    public override void OnUpdate()
    {
        // A lifeTime of 0 means unarmed or already finished; it is set back to 0 before
        // OnFinishedTime, so the callback cannot repeat.
        if (lifeTime == 0)
            return;

        currentTime += Time.deltaTime;
        // For example, with a lifeTime of 3 and a delay of 0.5, DelayedEndEvent runs just after
        // 2.5 seconds.
        if (currentTime > lifeTime - delayEndEventTime && !firedEndEvent)
        {
            DelayedEndEvent();
            firedEndEvent = true;
        }

        if (currentTime > lifeTime)
        {
            lifeTime = 0;
            OnFinishedTime();
        }
    }

    public virtual void DelayedEndEvent()
    {
        //Empty on purpose
    }

    public abstract void OnFinishedTime();
}
