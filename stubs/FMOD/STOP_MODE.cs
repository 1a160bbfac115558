// Stand-in for FMOD.Studio.STOP_MODE: how an event instance stops (with or without its fade-out).
namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }
}
