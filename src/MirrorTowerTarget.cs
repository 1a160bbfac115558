using System;

/// <summary>
/// A tower that copies the mirror tower's movement, reversed when inverseMovement is set.
/// </summary>
[Serializable]
public class MirrorTowerTarget
{
    public TowerBehaviour target;
    public bool inverseMovement;
}
