// Stand-in for UnityEngine.Playables.PlayState: whether a playable or director is playing.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }
}
