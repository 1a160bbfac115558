/*
 * Holds a dialogue's font, text color, and flags for timeline playback and italic text.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu]
public class DialogueConfiguration : ScriptableObject
{
    public TMP_FontAsset fontAsset;
    public Color textColor;
    public bool playTimeline = false;
    public bool italic = false;
}
