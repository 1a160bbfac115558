/*
 * Animates two mirrored frame panels by rewriting their horizontal anchors. ConfigureAnchors must
 * run before Open or Close, because it creates both tweens. It computes the final position from a
 * reference rect, builds an open tween and a close tween between the fixed start anchor and that
 * position, and lays the frames out at the start. Each tween's update callback passes its current
 * value to UpdateFramePosition. That method places the left frame directly and mirrors the right
 * one, adding a cover offset that shrinks to zero at the final position. Open and Close each stop
 * one tween and play the other; Open also plays a sound chosen by the configured ambient.
 */
using UnityEngine;

public class UIFramesController : MonoBehaviour
{
    [SerializeField] private RectTransform leftFrame;
    [SerializeField] private RectTransform rightFrame;

    /// <summary>
    /// Extra amount the right frame is pushed left in the start layout. Its effect shrinks linearly
    /// to nothing as the frames reach the final position.
    /// </summary>
    [SerializeField, Range(0, 0.3f)] private float rightFrameCoverPercentage = 0.5f;

    [SerializeField] private float frameWidth = 0.75f;

    /// <summary>
    /// Anchor x of the left frame's right edge at the start. The right frame's left edge starts
    /// mirrored at 1 minus this value, less the cover amount.
    /// </summary>
    private float initialAnchor = 0.6f;
    private float finalPosition;

    [SerializeField, Range(0.1f, 2)] private float offSet;
    [SerializeField] private float duration;

    [SerializeField] private AnimationCurve curve;

    private PotaTween openTween;
    private PotaTween closeTween;

    public bool goToFinalPosition;

    private float rightLeftDistanceRate;
    private bool initialized = false;

    public void ConfigureAnchors(RectTransform rectTransform)
    {
        // The gap left between the frames at the final position is height times offSet pixels,
        // centred. For example, width 1000, height 400 and offSet 1 give (1000 - 400) / 1000 =
        // 0.6, halved to 0.3, so the left frame ends at 0.3 and the right one starts at 0.7.
        finalPosition =
            (rectTransform.rect.width - (rectTransform.rect.height * offSet)) / rectTransform.rect.width;

        finalPosition /= 2;

        openTween = PotaTween.Create(gameObject, 46);
        openTween.SetFloat(initialAnchor, finalPosition);
        openTween.SetDuration(duration);
        openTween.SetCurve(curve);
        openTween.UpdateCallback(OpenUpdateFramePosition);

        closeTween = PotaTween.Create(gameObject, 47);
        closeTween.SetFloat(finalPosition, initialAnchor);
        closeTween.SetDuration(duration);
        closeTween.SetCurve(curve);
        closeTween.UpdateCallback(CloseUpdateFramePosition);

        // Setting initialized lets a GoToFinalPosition call made earlier take effect here through
        // the goToFinalPosition flag, since finalPosition did not exist before this point.
        SetInitialPosition();
        initialized = true;
        if (goToFinalPosition)
        {
            leftFrame.anchorMax = new Vector2(finalPosition, leftFrame.anchorMax.y);
            leftFrame.anchorMin = new Vector2(finalPosition - frameWidth, leftFrame.anchorMin.y);
            // Zero offsets make each rect's edges sit exactly on its anchors, so the anchors alone
            // set the span. Each frame covers frameWidth of the parent's width and ends at the
            // final position.
            leftFrame.offsetMax = Vector2.zero;
            leftFrame.offsetMin = Vector2.zero;

            rightFrame.anchorMin = new Vector2(1 - finalPosition, rightFrame.anchorMin.y);
            rightFrame.anchorMax = new Vector2(1 - finalPosition + frameWidth, rightFrame.anchorMax.y);
            rightFrame.offsetMin = Vector2.zero;
            rightFrame.offsetMax = Vector2.zero;
        }
    }

    public void GoToFinalPosition()
    {
        goToFinalPosition = true;
        // Before ConfigureAnchors has run, only the flag is set, and ConfigureAnchors applies the
        // final layout when it runs.
        if (initialized)
        {
            leftFrame.anchorMax = new Vector2(finalPosition, leftFrame.anchorMax.y);
            leftFrame.anchorMin = new Vector2(finalPosition - frameWidth, leftFrame.anchorMin.y);
            leftFrame.offsetMax = Vector2.zero;
            leftFrame.offsetMin = Vector2.zero;

            rightFrame.anchorMin = new Vector2(1 - finalPosition, rightFrame.anchorMin.y);
            rightFrame.anchorMax = new Vector2(1 - finalPosition + frameWidth, rightFrame.anchorMax.y);
            rightFrame.offsetMin = Vector2.zero;
            rightFrame.offsetMax = Vector2.zero;
        }
    }

    private void OpenUpdateFramePosition()
    {        
        UpdateFramePosition(openTween.Float.Value);
    }

    private void CloseUpdateFramePosition()
    {
        UpdateFramePosition(closeTween.Float.Value);
    }

    private void UpdateFramePosition(float currentPosition)
    {
        leftFrame.anchorMax = new Vector2(currentPosition, leftFrame.anchorMax.y);
        leftFrame.anchorMin = new Vector2(currentPosition - frameWidth, leftFrame.anchorMin.y);
        leftFrame.offsetMax = Vector2.zero;
        leftFrame.offsetMin = Vector2.zero;
        // rate is 1 at initialAnchor and 0 at finalPosition. The right frame therefore starts
        // where SetInitialPosition put it and ends mirrored at 1 - finalPosition. For example,
        // initial 0.6, final 0.3, cover 0.2 and current 0.45 give rate 0.5, so the right edge is 1
        // - (0.45 + 0.1) = 0.45.
        float distance = initialAnchor - finalPosition;
        float rate = (currentPosition - finalPosition) / distance;

        float rightFrameAnchorValue = 1 - (currentPosition + (rate * rightFrameCoverPercentage));
        rightFrame.anchorMin = new Vector2(rightFrameAnchorValue, rightFrame.anchorMin.y);
        rightFrame.anchorMax = new Vector2(rightFrameAnchorValue + frameWidth, rightFrame.anchorMax.y);
        rightFrame.offsetMin = Vector2.zero;
        rightFrame.offsetMax = Vector2.zero;
    }

    private void SetInitialPosition()
    {
        leftFrame.anchorMax = new Vector2(initialAnchor, leftFrame.anchorMax.y);
        leftFrame.anchorMin = new Vector2(initialAnchor - frameWidth, leftFrame.anchorMin.y);
        leftFrame.offsetMax = Vector2.zero;
        leftFrame.offsetMin = Vector2.zero;

        rightFrame.anchorMin = new Vector2(1 - initialAnchor - (rightFrameCoverPercentage), rightFrame.anchorMin.y);
        rightFrame.anchorMax = new Vector2(1 - initialAnchor - (rightFrameCoverPercentage) + frameWidth, rightFrame.anchorMax.y);
        rightFrame.offsetMin = Vector2.zero;
        rightFrame.offsetMax = Vector2.zero;
    }

    public void Close()
    {
        // Stopping the other tween first keeps the two callbacks from both writing the anchors
        // while they play.
        openTween.Stop();
        closeTween.Play();
    }

    public void Open()
    {
        closeTween.Stop();
        openTween.Play();

        // Ambients not listed here play no opening sound.
        switch (ScriptableObjectsCache.CONFIG.ambient)
        {
            case Ambient.ANCIENT_STONES:
                AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.AS_FRAME_OPENING]);
                break;
            case Ambient.FRUITFUL_FOREST:
                AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.FF_FRAME_OPENING]);
                break;
            case Ambient.NIGHT_FOREST:
                AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.NF_FRAME_OPENING]);
                break;
            case Ambient.GNIK_CASTLE:
                AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.GC_FRAME_OPENING]);
                break;
        }
    }
}
