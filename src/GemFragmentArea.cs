using UnityEngine;

/// <summary>
/// The trigger around a gem fragment: tells the player, with the gem, when it enters or leaves.
/// </summary>
public class GemFragmentArea : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_COLLECT_GEM_FRAGMENT, gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            GameEventManager.Instance.DispatchEvent(PlayerEvent.EXIT_COLLECT_GEM_FRAGMENT, gameObject);
        }
    }
}
