// Stand-in for UnityEngine.HideInInspector: hides a saved field in the Inspector.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
