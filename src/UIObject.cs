using UnityEngine;

/// <summary>
/// Pairs a feedback highlight with a glow; the glow takes priority, so feedback is never switched
/// while the glow is on.
/// </summary>
public class UIObject : MonoBehaviour
{
    [SerializeField]
    private GameObject feedback;
    [SerializeField]
    private GameObject glow;

    public void ToggleFeedback(bool value)
    {
        // While the glow is active, feedback is left as it is, so ToggleFeedback(false) cannot
        // hide it then.
        if (!glow.activeSelf)
			feedback.SetActive(value);
            
    }

    public void ToggleGlow(bool value)
    {
        glow.SetActive(value);
    }

    /// <summary>
    /// The glow is cleared before the feedback, because while the glow is on the feedback call
    /// would be blocked.
    /// </summary>
    public void Disable(){
        ToggleGlow(false);
        ToggleFeedback(false);
    }

}
