/*
 * Freezes the player to pick up a gem. Entry stops and clears any running tween, zeroes running
 * speed, refreshes idle collisions and starts the collect animation, passing OnTweenFinished as
 * its callback. That callback plays the CollectGem animation and collects the gem. A later
 * ANIMATION_ENDED message returns the player to idle.
 */
using UnityEngine;
public class PlayerCollectGemState<T> : TetragonState<T> where T : IPlayer
{
    private float inputTime = 0f;

    public PlayerCollectGemState()
    {

    }

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        PotaTween potaTween = t.GetPotaTween();
        if (potaTween)
        {
            potaTween.Stop();
            potaTween.Clear();
        }

        t.SetRunningVelocity(Vector2.zero);
        t.UpdateIdleCollisions();
        t.StartCollectGemAnimation(OnTweenFinished);
        Debug.Log("COLLECT GEM");
    }

    public override void OnFixedUpdate()
    {

    }

    public override void OnExit()
    {

    }

    public override bool OnMessage(TetragonMessage message)
    {
        switch (message.Message)
        {
            case TetragonMessageType.ANIMATION_ENDED:
                {
                    OnChangeState(new PlayerIdleState<T>());
                    return true;
                }
            default:
                {
                    break;
                }
        }
        return false;
    }

    public void OnTweenFinished(GameObject argument)
    {
        // The gem is collected only from this callback, not on entry.
        target.PlayAnimation("CollectGem", true);
        target.CollectGem();
    }
}
