using UnityEngine;

/// <summary>
/// Controls the Mirror mechanic, allowing for Towers to bind onto this tower when moved
/// </summary>
public class MirrorTowerBehaviour : MonoBehaviour
{
    [Header("The Towers we want to Mirror this one`s movement")]
    [Tooltip("Check the box for Inverse movement relation")]
    [SerializeField]
    private MirrorTowerTarget[] targets;

    private Vector3[] targetsPositions;
    
    private TowerBehaviour towerBehaviour;
    
    private void Start()
    {
        towerBehaviour = GetComponent<TowerBehaviour>();
    }
    
    /// <summary>
    /// Applies the Tower Selection Glow effect on the mirroring Towers
    /// </summary>
    public void OnMirrorGrab()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            if (!targets[i].target.TowerGlowState) targets[i].target.OnSelection();
        }
    }
    
    /// <summary>
    /// Moves all the Mirroring Towers
    /// </summary>
    /// <param name="positionDelta">Movement angle delta</param>
    /// <param name="calculatedTargetPosition">The target position the Mirrored Tower will go to, if it moves</param>
    public void MoveMirroringTowers(Vector2 positionDelta, Vector2 calculatedTargetPosition)
    {
        // A target equal to this tower's own world position means the tower will not move, so the
        // mirroring towers stay put too.
        if (calculatedTargetPosition == (Vector2) transform.position) return;

        float currentAngle = transform.localEulerAngles.z;
        Vector2 horizontalVerticalComponent = Vector2.right;
        float horizontalVerticalValue = 0f;

        // Only one delta component is used: rotated 0 or ±180 the tower slides vertically and
        // takes delta.y, rotated ±90 or 270 it takes delta.x. Any other angle keeps Vector2.right
        // and so uses delta.x.
        if (TetragonConstants.Constants.IsEqual(currentAngle, 0f) || TetragonConstants.Constants.IsEqual(currentAngle, 180f)
                                                                  || TetragonConstants.Constants.IsEqual(currentAngle, -180f))
        {
            horizontalVerticalComponent = Vector2.up;
        }
        else if (TetragonConstants.Constants.IsEqual(currentAngle, 90f) || TetragonConstants.Constants.IsEqual(currentAngle, -90f)
                                                                        || TetragonConstants.Constants.IsEqual(currentAngle, 270f))
        {
            horizontalVerticalComponent = Vector2.right;
        }
        
        horizontalVerticalValue = horizontalVerticalComponent.x == 0f ? positionDelta.y : positionDelta.x;

        for (int i = 0; i < targets.Length; i++)
        {
            Vector2 horizontal = new Vector2(horizontalVerticalValue, 0);
            Vector2 vertical = new Vector2(0, horizontalVerticalValue);
            // The same value is applied along both axes, one call each; the target's own
            // constraints decide which of the two it can follow. Example: a delta.y of 2 becomes
            // (2,0) and (0,2), or (-2,0) and (0,-2) when inverse.
            targets[i].target.MoveToPosition(horizontal * (targets[i].inverseMovement ? -1 : 1));
            targets[i].target.MoveToPosition(vertical * (targets[i].inverseMovement ? -1 : 1));
        }
    }

    /// <summary>
    /// Will snap the mirrored grid to the grid
    /// </summary>
    public void SnapToGridMirroringTowers()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].target.SnapToGrid();
            // Only deselects towers still glowing, matching the glow check in OnMirrorGrab.
            if (targets[i].target.TowerGlowState) targets[i].target.OnDeselection();
        }
    }
}
