/*
 * Timeline track type that accepts only AudioPlayer clips.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    [TrackClipType(typeof(AudioPlayer))]
    [TrackColor(0.9f, 0.75f, 0.06f)]
    public class TetragonAudioTrack : TrackAsset
    {

    }
}
