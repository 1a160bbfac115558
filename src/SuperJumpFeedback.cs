/*
 * Toggles the super-jump feedback object when the config enables super jump and sends the new
 * state out on the event bus. After a toggle, the burst particle shows once the feedback object is
 * no longer active in the hierarchy.
 */
using UnityEngine;

public class SuperJumpFeedback : MonoBehaviour {

    #region Serialized Private Variables

    [SerializeField]
    private GameObject feedback;

    [SerializeField]
    private GameObject jumpBurstParticle;

    #endregion


    #region Private Variables

    /// <summary>
    /// Set by every toggle and cleared once the burst is shown.
    /// </summary>
    private bool showOn;

    #endregion


    #region Public Functions
    public void ShowFeedback(bool show) {
        if (ScriptableObjectsCache.CONFIG.superJump) {
            // Acts only on a real change, so repeated calls with the same value send nothing.
            if (show != feedback.activeSelf) {
                GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_ON_SUPER_JUMP_AREA, show);
                feedback.SetActive(show);
                jumpBurstParticle.SetActive(false);
                showOn = true;
            }
        }
    }

    public void Update() {
        if (showOn) {
            // activeInHierarchy is also false when a parent is inactive.
            if (!feedback.activeInHierarchy) {
                jumpBurstParticle.SetActive(true);
                showOn = false;
            }
        }
    }

    public void ShowBurst() {
        if (showOn) {
            if (!feedback.activeInHierarchy) {
                jumpBurstParticle.SetActive(true);
                showOn = false;
            }
        }
    }

    #endregion

}
