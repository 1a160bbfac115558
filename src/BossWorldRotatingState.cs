/*
 * Rotates the world during the boss fight. On enter it registers for
 * WORLD_ROTATION_MATRIX_UPDATED, shows the particle and prepares the boss's tween to run from 0 to
 * 1 over 2 seconds with an exponential ease-in. Each tween update dispatches the change in
 * progress scaled by the remaining angle. Once the player controller reports it can rotate, the
 * player is idled and RotateWorld sends the start messages, a small first rotation, the tween and
 * a 2-second coroutine. That coroutine dispatches the finish events, applies the rotation through
 * the game manager only if no matrix update arrived, and returns to idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossWorldRotatingState : TetragonState<IBoss>, IGameEventListener
{
    private int direction;
    private ParticleSystem chargeParticle;
    private float lastValue;
    private bool worldRotated = false;

    private float totalRotationAngle;

    private PotaTween potaTween;

    private bool calledRotation = false;

    private bool calledIdle = false;

    private System.Enum[] eventsToRegister = new System.Enum[]
    {
        RotationEvent.WORLD_ROTATION_MATRIX_UPDATED
    };

    public BossWorldRotatingState(int directionToRotate):base()
    {
        direction = directionToRotate;
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        Register();

        chargeParticle = target.GetVisualEffects().worldRotatingParticle;
        chargeParticle.gameObject.SetActive(true);
        target.GetVisualEffects().onRotationEvent.Invoke();

        // The remaining angle is 89.5 minus what charging already turned; for example, a
        // chargingRotateAngle of 20 leaves 69.5.
        totalRotationAngle = (89.5f) - target.GetCurrentPhaseConfiguration().chargingRotateAngle;

        potaTween = target.GetPotaTween();
        // The tween comes from the boss through GetPotaTween, so it is stopped and cleared before
        // being set up again.
        potaTween.Stop();
        potaTween.Clear();
        potaTween.SetFloat(0, 1);
        potaTween.SetEaseEquation(Ease.Equation.EaseInExpo);
        potaTween.UpdateCallback(() =>
        {
            // Only the increment since the last update is dispatched, so the increments add up to
            // the full angle times the final value. For example, with direction -1, a move from
            // 0.3 to 0.5 dispatches 69.5 × -1 × 0.2 = -13.9.
            GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, (totalRotationAngle * direction) * (potaTween.Float.Value - lastValue));
            lastValue = potaTween.Float.Value;
        });
        potaTween.SetDuration(2f);
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        chargeParticle.gameObject.SetActive(false);
        base.OnExit();
        Unregister();
    }

    public override void OnUpdate()
    {
        // calledIdle makes the rotation start only once, on the first frame the player can rotate.
        if (target.GetPlayerController().GetCanRotate() && !calledIdle)
        {
            calledIdle = true;
            target.GetPlayerController().OnMessage(new TetragonMessage(TetragonMessageType.IDLE));
            RotateWorld();
        }
    }


    public void RotateWorld()
    {

        target.GetPlayerController().OnMessage(new TetragonMessage(TetragonMessageType.START_WORLD_ROTATION));
        target.GetGameManager().OnFakeInputCommand(InputCommand.WORLD_ROTATION_SLIDER_GRAB, null);
        // A small first step of 0.1 in the rotation direction is sent before the tween plays.
        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, (0.1f * direction));

        // A direction of 1 maps to RIGHT and any other value maps to LEFT.
        target.StartCoroutine(FinishRotation(direction == 1 ? Direction.RIGHT : Direction.LEFT));

        potaTween.Play();
    }

    private IEnumerator FinishRotation(Direction directionToRotate)
    {
        yield return new WaitForSeconds(2f);

        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISH_WORLD_ROTATION, new object[] { directionToRotate, 1 });
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISHED_WORLD_ROTATION, new object[] { directionToRotate, 0.5f, 1 });

        // worldRotated is set by OnEvent; the game manager is asked to apply the rotation only
        // when no matrix update was seen during the 2 seconds.
        if (!worldRotated)
        {
            target.GetGameManager().UpdateWorldRotation(directionToRotate, 1);
        }

        OnChangeState(new BossIdleState());
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        // This listener reports itself as listening in every case.
        return true;
    }

    public void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        if (RotationEvent.WORLD_ROTATION_MATRIX_UPDATED.IsEquals(gameEvent))
        {
            worldRotated = true;
        }
    }
}
