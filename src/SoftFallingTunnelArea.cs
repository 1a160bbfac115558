using UnityEngine;

/// <summary>
/// The trigger of a soft-falling tunnel: tells the player when it enters or leaves.
/// </summary>
public class SoftFallingTunnelArea : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_SOFTFALLING_TUNNEL);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.EXIT_SOFTFALLING_TUNNEL);
        }
    }
}
