using System;
using UnityEngine;

public class TempleGatePointer : LevelActor
{
    [Header("Movement Fields")]
    [Tooltip("A tower to mimick the movement from")]
    [SerializeField]
    private TowerBehaviour currentTower;
    [SerializeField]
    private bool inverseMovement;
	// Range of line movement: initial position of tower - max delta movement of tower, multiplied by its up direction
    private Vector3 minPosition;
    private Vector3 currentStepPosition;
    private Vector3 initialParentPosition;
    private bool started;

    /// <summary>
    /// Range start is the tower's initial position minus its max movement delta along its up axis.
    /// </summary>
    public override void BeginLevelAction()
    {
        base.BeginLevelAction();
        started = true;
        initialParentPosition = transform.parent.position;
        Vector3 movementFilter = currentTower.transform.up;
        // Squaring each component of up gives a non-negative per-axis filter, so a downward-facing
        // tower still offsets along the same axis.
        movementFilter.Scale(movementFilter);
        minPosition = ((Vector3)currentTower.InitialPosition) - currentTower.MinMovementDelta * movementFilter;
        Move();
    }

    private void Update()
    {
        if (started)
            Move();
    }

    private void Move()
    {
        // The actual position of our tower frame
        currentStepPosition = currentTower.transform.position - minPosition;
        currentStepPosition.Scale(currentTower.transform.transform.up);

        float currentStepPositionMagnitude = currentStepPosition.magnitude;

        Vector3 inverseOrientationEffect = transform.right;

        if (inverseMovement)
            inverseOrientationEffect *= -1f;

        // Pointer slides along its own right axis (left by default, right when inverted) by 1.415
        // units per unit of tower travel, starting from the parent's position.
        transform.position = initialParentPosition + TetragonConstants.Constants.NF_TEMPLE_GATE_MOVEMENT_SCALE * inverseOrientationEffect * currentStepPositionMagnitude;
    }
}
