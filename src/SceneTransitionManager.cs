/*
 * Plays the visuals of a level change for a caller that must call Initialize first.
 * StartLevelTransitionEffect moves the current level away along curves, fades the shared scene
 * materials and clears fog and desaturation on the outgoing background, while the other background
 * fades in at the main position. FadeOutBackground later fades out the background it is given and
 * moves it to the secondary position with default fog and desaturation. The two backgrounds swap
 * roles through the index passed in, and ResetMaterialsTransparency undoes the material fade.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneTransitionManager : MonoBehaviour
{
    private LevelTransitionSettingsObject settings;
    private Material[] usedMaterialsOnScene;
    private Transform[] backgrounds;

    public void Initialize(LevelTransitionSettingsObject levelTransitionSettings, Material[] materials, Transform[] backgrounds)
    {
        this.settings = levelTransitionSettings;
        this.usedMaterialsOnScene = materials;
        this.backgrounds = backgrounds;
    }

    /// <summary>
    /// An index past the array hides the last background instead of moving one.
    /// </summary>
    private void SetBackgroundOnMainPosition(int index)
    {
        if(index >= backgrounds.Length)
        {
            backgrounds[backgrounds.Length - 1].gameObject.SetActive(false);
            return;
        }
        BackgroundBehaviour bg = backgrounds[index].GetComponentInChildren<BackgroundBehaviour>();
        bg.GoToMainPosition();
        StartCoroutine(FadeInBackground(backgrounds[index].GetComponentInChildren<Renderer>()));
    }
    /// <summary>
    /// An index past the array hides the last background instead of moving one.
    /// </summary>
    public void SetBackgroundOnSecondPosition(int index)
    {
        if (index >= backgrounds.Length)
        {
            backgrounds[backgrounds.Length - 1].gameObject.SetActive(false);
            return;
        }
        BackgroundBehaviour bg = backgrounds[index].GetComponentInChildren<BackgroundBehaviour>();
        bg.GoToSecondaryPosition();
        bg.StartRotation();

        // Restores the default fog and desaturation, which a transition drives to zero.
        Material backgroundMaterial = backgrounds[index].GetComponentInChildren<Renderer>().material;
        backgroundMaterial.SetFloat("_FogIntensity", settings.defaultFog);
        backgroundMaterial.SetFloat("_Desaturation", settings.defaultDesaturation);

    }

    /// <summary>
    /// Raises _Opacity from 0 to 1 over transitionTime; with 2 seconds, after 0.5 s dt is 1.5 and
    /// opacity is 0.25. The last step can overshoot past 1, so it is set to exactly 1 at the end.
    /// </summary>
    private IEnumerator FadeInBackground(Renderer backgroundRenderer)
    {
        Material farMaterial = backgroundRenderer.material;
        float totalTime = settings.transitionTime;
        float dt = totalTime;
        while (dt >= 0)
        {
            dt -= Time.deltaTime;
            float stepPercent = dt / totalTime;
            farMaterial.SetFloat("_Opacity", 1 - stepPercent);
            yield return new WaitForEndOfFrame();
        }
        farMaterial.SetFloat("_Opacity", 1f);
    }

    /// <summary>
    /// The background shown is the one at the slot opposite lastUpdatedBackground.
    /// </summary>
    private BackgroundBehaviour StopsCurrentBackgroundRotation(int lastUpdatedBackground)
    {
        Transform bg = backgrounds[(lastUpdatedBackground + 1) % 2];
        BackgroundBehaviour bgBehaviour = bg.GetComponentInChildren<BackgroundBehaviour>();
        bgBehaviour.StopRotation();

        return bgBehaviour;
    }

    public IEnumerator StartLevelTransitionEffect(int lastUpdatedBackground, GameObject currentScene, Action onTransitionEnd)
    {
        BackgroundBehaviour currentBackgroundBehaviour = StopsCurrentBackgroundRotation(lastUpdatedBackground);
        // The alignment tween is kept so it can be stopped when the transition ends.
        PotaTween backgroundAlignTween = currentBackgroundBehaviour.AlignWithLevelPosition(settings.bgTranslationCurve);
        currentBackgroundBehaviour.SnapToInitialPosition(settings.bgRotationCurve);
        yield return new WaitForEndOfFrame();

        float totalTime = settings.transitionTime;
        float distanceInX = settings.finalLevelPosition.x;
        float distanceInY = settings.finalLevelPosition.y;
        float distanceInZ = settings.finalLevelPosition.z;
        float dt = totalTime;
        // The other background comes to the main position and fades in while the loop below runs.
        SetBackgroundOnMainPosition(lastUpdatedBackground);

        Material farMaterial = currentBackgroundBehaviour.GetComponent<MeshRenderer>().material;
        float initialBgFog = farMaterial.GetFloat("_FogIntensity");
        float initialBgDesaturation = farMaterial.GetFloat("_Desaturation");

        Vector3 initialLevelPosition = currentScene.transform.position;
        AnimationCurve animationX = settings.levelTranslationCurveX;
        AnimationCurve animationY = settings.levelTranslationCurveY;
        while (dt >= 0)
        {
            dt -= Time.deltaTime;
            // stepPercent is this frame's share of the duration and is taken off each material's
            // alpha, so alpha falls by about 1 over the transition; totalPercent is progress from
            // 0 to 1 for the curves.
            float stepPercent = Time.deltaTime / totalTime;
            float totalPercent = 1f - dt / totalTime;

            float valueOnCurveZ = settings.levelTranslationCurveZ.Evaluate(totalPercent);
            float valueOnCurveX = animationX.Evaluate(totalPercent);
            float valueOnCurveY = animationY.Evaluate(totalPercent);
            // The level moves from its start by finalLevelPosition, negated and scaled on each
            // axis by that axis's curve value.
            currentScene.transform.position = initialLevelPosition + new Vector3(
                -distanceInX * valueOnCurveX,
                 - distanceInY * valueOnCurveY,
                 - distanceInZ * valueOnCurveZ);
            foreach (Material material in usedMaterialsOnScene)
            {
                Color color = material.color;
                color.a -= stepPercent;
                material.SetColor("_Color", color);

                // Fog and desaturation fall twice as fast as progress and clamp at 0, reaching it
                // halfway: a fog of 0.6 is 0.3 at a quarter and 0 from half on. They are set
                // inside the material loop, so with no materials they stay unchanged.
                float backgroundFog = initialBgFog - ((2 * totalPercent) * initialBgFog);
                float backgroundDesaturation = initialBgDesaturation - ((2 * totalPercent) * initialBgDesaturation);
                backgroundFog = backgroundFog < 0 ? 0 : backgroundFog;
                backgroundDesaturation = backgroundDesaturation < 0 ? 0 : backgroundDesaturation;
                farMaterial.SetFloat("_FogIntensity", backgroundFog);
                farMaterial.SetFloat("_Desaturation", backgroundDesaturation);
            }
            yield return new WaitForEndOfFrame();
        }
        backgroundAlignTween.Stop();
        // The background is left at a fixed rotation and the level deactivated before the caller
        // continues.
        currentBackgroundBehaviour.gameObject.transform.localRotation = Quaternion.Euler(90f, 90f, 90f);
        currentScene.SetActive(false);
        onTransitionEnd();
    }

    /// <summary>
    /// Lowers _Opacity from 1 to 0 over bgFadeOutTime, sets it back to 1 just before the background
    /// moves to the secondary position, and calls onComplete last.
    /// </summary>
    public IEnumerator FadeOutBackground(int index, Action onComplete)
    {
        Renderer backgroundRenderer = backgrounds[index].GetComponentInChildren<Renderer>();
        Material farMaterial = backgroundRenderer.material;
        float totalTime = settings.bgFadeOutTime;
        float dt = totalTime;
        while (dt >= 0)
        {
            dt -= Time.deltaTime;
            float stepPercent = dt / totalTime;
            farMaterial.SetFloat("_Opacity", stepPercent);
            yield return new WaitForEndOfFrame();
        }
        farMaterial.SetFloat("_Opacity", 1f);
        SetBackgroundOnSecondPosition(index);
        onComplete();
    }

    

    /// <summary>
    /// Undoes the alpha fade from StartLevelTransitionEffect on each shared material.
    /// </summary>
    public void ResetMaterialsTransparency()
    {
        foreach (Material material in usedMaterialsOnScene)
        {
            Color color = material.color;
            color.a = 1f;
            material.SetColor("_Color", color);
        }
    }
}
