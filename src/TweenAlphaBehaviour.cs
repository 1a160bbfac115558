/*
 * Fades a sprite's _Color alpha with two PotaTweens built once in Awake from the serialized ease,
 * duration and alpha target. One runs between 0 and alphaTarget, and the other reverses it. Show
 * and Hide each stop the opposite tween before playing their own, and each tween's completion
 * invokes its matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class TweenAlphaBehaviour : MonoBehaviour
{
    [SerializeField]
    private Ease.Equation equation;

    [SerializeField]
    private float alphaTarget = 1;

    [SerializeField]
    private float duration = 1;

    [SerializeField]
    private UnityEvent showCallback;

    [SerializeField]
    private UnityEvent hideCallback;

    private PotaTween showTween;
    private PotaTween hideTween;

    private void Awake(){
        showTween = PotaTween.Create(this.gameObject, PotaTween.TweenTypeID.TWEEN_SPRITE_ALPHA);
        showTween.SetAlpha(0, alphaTarget, "_Color");
        showTween.SetDuration(duration);
        showTween.SetEaseEquation(equation);
        showTween.onComplete.AddListener(ShowCallback);

        hideTween = PotaTween.Create(this.gameObject, PotaTween.TweenTypeID.TWEEN_HIDE_SPRITE_ALPHA);
        hideTween.SetAlpha(alphaTarget, 0, "_Color");
        hideTween.SetDuration(duration);
        hideTween.SetEaseEquation(equation);
        hideTween.onComplete.AddListener(HideCallback);
    }

    /// <summary>
    /// A tween completion listener; the tween argument is ignored.
    /// </summary>
    public void ShowCallback(PotaTween arg0) {
        showCallback.Invoke();
    }

    public void HideCallback(PotaTween arg0){
        hideCallback.Invoke();
    }

    /// <summary>
    /// Stopping the hide tween first keeps both tweens from driving the alpha at the same time.
    /// </summary>
    public void Show()
    {
        hideTween.Stop();
        showTween.Play();
    }

    public void Hide()
    {
        showTween.Stop();
        hideTween.Play();
    }
}
