/*
 * Fires Animator triggers set in the inspector when the component starts, is enabled and is
 * disabled, skipping any trigger left as an empty string.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationTriggerExposer : MonoBehaviour {
    [SerializeField,Header("OnEnable Trigger")] string onStartTrigger;
    [SerializeField,Header("OnEnable Trigger")] string onEnableTrigger;
    [SerializeField,Header("OnDisable Trigger")] string onDisableTrigger;
    Animator animator;

    /// <summary>
    /// Awake runs before OnEnable and Start, so the cached Animator is ready when the first trigger
    /// fires; RequireComponent makes sure one exists.
    /// </summary>
    private void Awake() {
        animator = GetComponent<Animator>();
    }
    private void Start() {
        if (onStartTrigger != string.Empty)
            animator.SetTrigger(onStartTrigger);
    }
    private void OnEnable() {
        if (onEnableTrigger != string.Empty)
            animator.SetTrigger(onEnableTrigger);
    }
    private void OnDisable() {
        if (onDisableTrigger != string.Empty)
            animator.SetTrigger(onDisableTrigger);
    }
}
