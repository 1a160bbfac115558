/*
 * Moves the towers handed to the constructor. On enter it shows the charge particle and starts
 * every tower animating toward a computed target with its input locked. It returns to idle after
 * each tower's completion callback has fired. An empty list goes straight back to idle.
 * finishedTowers counts those callbacks against towers.Count to detect the last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossMovingTowerState : TetragonState<IBoss>
{
    private List<TowerBehaviour> towers;
    private int finishedTowers;

    private float count;
    private bool started;

    private ParticleSystem chargeParticle;

    public BossMovingTowerState(List<TowerBehaviour> towersToMove)
    {
        towers = towersToMove;
    }

    public override void OnEnter(IBoss t)
    {
        base.OnEnter(t);

        chargeParticle = target.GetVisualEffects().movingTowerParticle;
        chargeParticle.gameObject.SetActive(true);
        MoveTowersRoutine();
        target.GetVisualEffects().onTowerMoveEvent.Invoke();
    }

    public override void OnFixedUpdate()
    {
    }

    public override void OnExit()
    {
        base.OnExit();
        chargeParticle.gameObject.SetActive(false);
    }

    private void MoveTowersRoutine()
    {
        if (towers.Count == 0)
        {
            OnChangeState(new BossIdleState());
            return;
        }
        for (int i = 0; i < towers.Count; i++)
        {
            // index copies i so that each completion lambda sees its own tower; capturing i
            // directly would see towers.Count once the loop ends.
            int index = i;
            // A fake MOVE_FINISH_TOWER command carrying the boss's current moving tower is sent
            // once per tower in the list.
            target.GetGameManager().OnFakeInputCommand(InputCommand.MOVE_FINISH_TOWER, new object[]{
                target.GetCurrentMovingTower()
            });

            Vector2 targetPosition;

            // Mathf.Sign returns 1 for zero or positive values and -1 for negative ones, so
            // xDirection is always ±1.
            float xDirection = Mathf.Sign(TetragonConstants.Constants.IsZero(towers[i].transform.up.x)) * Mathf.Sign(TetragonConstants.Constants.IsZero(towers[i].transform.up.y));

            // With xDirection 1 the target is (-x + MinMovementDelta, -y + MinMovementDelta); with
            // -1 it is (-x - MinMovementDelta, -y - MinMovementDelta). For example, localPosition
            // (2,0) with a delta of 1 and a direction of 1 gives (-1,1).
            targetPosition = new Vector2(
                (-towers[i].transform.localPosition.x * xDirection + towers[i].MinMovementDelta) * xDirection,
                (-towers[i].transform.localPosition.y * xDirection + towers[i].MinMovementDelta) * xDirection);

            float time = target.GetCurrentPhaseConfiguration().timeToMoveTowers;
            towers[i].AnimateToPosition(
                targetPosition,
                time,
                -xDirection,
                () =>
                {
                    towers[index].OnDeselection();
                    towers[index].InputEnabled = true;
                    OnMoveTowersFinishCallback();
                },
                null);
            // Selecting the tower and disabling its input happen as the animation starts; the
            // completion callback reverses both.
            towers[i].OnSelection();
            towers[i].InputEnabled = false;
        }
    }

    private void OnMoveTowersFinishCallback() // dont worry if this migh be called before all towers are registered, you cannot touch them
    {
        finishedTowers++;
        if (finishedTowers == towers.Count)
        {
            OnChangeState(new BossIdleState());
        }
    }
}
