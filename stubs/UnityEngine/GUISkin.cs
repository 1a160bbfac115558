// Stand-in for UnityEngine.GUISkin: the styles used by GUI.
namespace UnityEngine
{
    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
    }
}
