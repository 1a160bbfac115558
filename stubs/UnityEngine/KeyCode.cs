// Stand-in for UnityEngine.KeyCode: the keys (numbered as in the engine) that Input.GetKey* takes.
namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        A = 97,
        D = 100,
        F = 102,
        I = 105,
        O = 111,
        Q = 113,
        S = 115,
        W = 119,
        Z = 122
    }
}
