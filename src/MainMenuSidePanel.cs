/*
 * Drives a panel's Animator between its "Show" and "Hide" states, using a flag so repeated calls
 * don't replay an animation; the delayed overload waits in a coroutine, then runs the same check.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MainMenuSidePanel : MonoBehaviour
{
    Animator animator;

    bool showing;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        if (!showing)
        {
            showing = true;

            animator.Play("Show");
        }
    }

    public void Hide()
    {
        if (showing)
        {
            showing = false;

            animator.Play("Hide");
        }
    }

    public void Show(float delay)
    {
        StartCoroutine(CallShowWithDelay(delay));
    }

    public IEnumerator CallShowWithDelay(float delay)
    {
        // A Hide called during this wait does not cancel the pending Show.
        yield return new WaitForSeconds(delay);

        Show();
    }
}
