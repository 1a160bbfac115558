/*
 * Flashes the screen by running the camera image through screenFlashMaterial for animationTime
 * seconds. Flash enables the component and restarts the timer, and LateUpdate evaluates the two
 * curves at the normalized time. While animating, OnRenderImage passes those values to the
 * material; otherwise it copies the image unchanged.
 */
using UnityEngine;

public class ScreenFlash : MonoBehaviour
{
    private float additiveExposure;
    private float Saturation;

    [Header("Project References")]
    public Material screenFlashMaterial;

    [Header("Properties")]
    public AnimationCurve additiveExposureEase = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public AnimationCurve SaturationEase = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public float animationTime = 1f;

    float deltaAnimationTime;
    bool isAnimating;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(isAnimating)
        {
            screenFlashMaterial.SetTexture("_RenderImage", source);
            screenFlashMaterial.SetFloat("_AdditiveExposure", additiveExposure);
            screenFlashMaterial.SetFloat("_Saturation", Saturation);

            Graphics.Blit(source, destination, screenFlashMaterial);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    public void Flash()
    {
        enabled = true;
        deltaAnimationTime = 0;
        isAnimating = true;
    }

    private void LateUpdate()
    {
        if(isAnimating)
        {
            // This is normalized time: with animationTime 0.5 it grows by 2 per second. Once it
            // reaches 1, the component disables itself, which stops OnRenderImage from running.
            deltaAnimationTime += Time.deltaTime / animationTime;

            if (deltaAnimationTime < 1)
            {
                additiveExposure = additiveExposureEase.Evaluate(deltaAnimationTime);
                Saturation = SaturationEase.Evaluate(deltaAnimationTime);
            }
            else
            {
                isAnimating = false;
                enabled = false;
            }
        }
    }
}
