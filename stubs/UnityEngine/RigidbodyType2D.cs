// Stand-in for UnityEngine.RigidbodyType2D: the body type of a Rigidbody2D.
namespace UnityEngine
{
    internal enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1
    }
}
