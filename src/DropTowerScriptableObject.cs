/*
 * Holds a drop tower's fall curve, fall duration and shake settings as a project asset.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "DropTowerConfiguration", menuName = "Configuration/DropTower", order = 1)]
public class DropTowerScriptableObject : ScriptableObject
{
    [Header("")]
    [Header("Fall")]
    public AnimationCurve curve;
    public float fallDuration;
    [Header("Shake")]
    public float shakeHertz = 0.01f;
    public float shakeTime = 2;
    [Range(0, 1)] public float shakeDistance = 0.12f;

}
