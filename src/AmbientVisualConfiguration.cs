/*
 * Groups the far background material, camera and frame button colours, frame and transition
 * sprites, and frame particle object that make up one ambient's look. It is serializable, so each
 * set can be edited in the Unity Inspector.
 */
using UnityEngine;

[System.Serializable]
public struct AmbientVisualConfiguration
{
    [Header("Materials")]
    public Material backgroundFarMaterial;

    [Header("Colors")]
    public Color cameraBackgroundColor;
    public Color frameButtonsMainColor;
    public Color frameButtonsGlowColor;

    [Header("Sprites")]
    public Sprite frameSprite;
    public Sprite snapshotSprite;
    public Sprite middleGroundTransitionSimpleSprite;
    public Sprite middleGroundTransitionDetailedSprite;

    [Header("Particle Systems")]
    public GameObject frameParticleSystem;
}
