// Stand-in for UnityEngine.Playables.IPlayable: anything that refers to a playable through a handle.
namespace UnityEngine.Playables
{
    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }
}
