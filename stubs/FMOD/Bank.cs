// Stand-in for FMOD.Studio.Bank: a bank loaded into a Studio system; its bytes are not read, so every event path counts as present.
namespace FMOD.Studio
{
    public struct Bank
    {
    }
}
