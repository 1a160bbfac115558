/*
 * On Start, gives every child Rigidbody2D a single impulse away from the parent's origin, biased
 * upward.
 */
using UnityEngine;

public class ExplodeBlocks : MonoBehaviour
{
    public float force = 50;

    // Start is called before the first frame update
    void Start()
    {
        var rigidbodies = GetComponentsInChildren<Rigidbody2D>();
        foreach (var body in rigidbodies)
        {
            // With force 50, a body at local (3,4) gets (0.6,0.8)*50 + (0,25) = (30,65). A body at
            // the local origin gets only (0,25).
            var direction = body.transform.localPosition.normalized * force + Vector3.up * 0.5f * force;
            body.AddForce(direction, ForceMode2D.Impulse);
        }
    }

}
