// Stand-in for UnityEngine.Timeline.TrackColorAttribute: the colour a track is drawn with in the editor.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        private readonly Color trackColor;

        public TrackColorAttribute(float r, float g, float b)
        {
            trackColor = new Color(r, g, b);
        }
    }
}
