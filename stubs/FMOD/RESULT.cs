// Stand-in for FMOD.RESULT: the result code of an FMOD call.
namespace FMOD
{
    public enum RESULT
    {
        OK = 0,
        ERR_INITIALIZED = 27,
        ERR_INVALID_HANDLE = 30,
        ERR_INVALID_PARAM = 31,
        ERR_EVENT_NOTFOUND = 74,
        ERR_STUDIO_UNINITIALIZED = 75
    }
}
