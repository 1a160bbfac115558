/*
 * Captures what backgroundCamera sees into a square texture and fades the background renderers in
 * and out. Render does the capture at once, writes a PNG under the project folder and returns its
 * path relative to the project. RuntimeRender spreads the capture over several end-of-frame waits
 * in two coroutines. It then puts the result on one BackgroundRenderers material, keeps the last
 * two captures alive and calls the callback. Fade, FadeIn and FadeOut start an opacity change that
 * Update drives.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class LevelSnapshot : MonoBehaviour
{
    [Header("Properties")]
    public string levelName;

    [Tooltip("Internal resolution for the display render texture that is attached into the material.")]
    public int DisplayResolution = 1024;

    [Header("Fade Properties")]
    public float fadeTime = 2f;

    [Header("Local References")]
    public Camera backgroundCamera;
    public Renderer[] BackgroundRenderers;

    string snapshotFolder = "Assets/_Project/LevelSnapshots/";
    [HideInInspector]
    public string snapshotSufix = "_Snapshot";

    int spriteRenderIndex;
    System.Action renderCallBack;

    int currentBackgroundSprite;

    Texture2D snapshot;

    Material spriteDisplayMaterial;

    bool isFading;

    float fadeToValue;
    float fadeFromValue;

    float fadeValue;
    float currentDeltaFadeTime;

    System.Action renderCallback;

    Texture2D[] texture2DCache;
    RenderTexture[] renderTextureCache;

    int lastTextureAdded;

    void Awake()
    {
        texture2DCache = new Texture2D[2];
        renderTextureCache = new RenderTexture[2];

        // The camera renders only when a runtime capture enables it or when Render calls it
        // directly.
        backgroundCamera.enabled = false;
        // Reading .material gives the first renderer its own instance. Fades change opacity only
        // on that material; the other renderers are just switched on and off.
        spriteDisplayMaterial = BackgroundRenderers[0].material;

        fadeValue = spriteDisplayMaterial.GetFloat("_Opacity");
    }

    private void Update()
    {
        if (isFading)
        {
            // Progress runs from 0 to 1 over fadeTime seconds. A fadeTime of 0 makes the step
            // infinite, which is clamped to 1 and ends the fade in one frame.
            currentDeltaFadeTime += Time.deltaTime / fadeTime;

            if (currentDeltaFadeTime > 1)
            {
                currentDeltaFadeTime = 1;
                isFading = false;
            }

            fadeValue = Mathf.Lerp(fadeFromValue, fadeToValue, currentDeltaFadeTime);
            UpdateMaterial(fadeValue);

            UpdateSpriteActivation();
        }
    }

    void UpdateSpriteActivation()
    {
        if(Mathf.Approximately(fadeValue, 0))
        {
            foreach (Renderer renderer in BackgroundRenderers)
            {
                renderer.enabled = false;
            }
        } else
        {
            foreach (Renderer renderer in BackgroundRenderers)
            {
                renderer.enabled = true;
            }
        }
    }

    void UpdateMaterial(float opacity)
    {
        spriteDisplayMaterial.SetFloat("_Opacity", opacity);
    }

    public void FadeOut()
    {
        Fade(0);
    }

    public void FadeIn()
    {
        Fade(1);
    }

    public void Fade(float opacity)
    {
        fadeToValue = opacity;
        // Starting from the current opacity lets a new fade reverse one in progress without a
        // jump.
        fadeFromValue = fadeValue;
        currentDeltaFadeTime = 0;
        isFading = true;
    }

    public string Render()
    {
        var rt = new RenderTexture(DisplayResolution, DisplayResolution, 1);
        backgroundCamera.targetTexture = rt;

        backgroundCamera.Render();

        // ReadPixels reads from the active render texture, so it is set first and cleared again
        // before rt is destroyed.
        RenderTexture.active = backgroundCamera.targetTexture;

        snapshot = new Texture2D(DisplayResolution, DisplayResolution, TextureFormat.RGBA32, false);
        snapshot.ReadPixels(new Rect(0, 0, DisplayResolution, DisplayResolution), 0, 0);

        RenderTexture.active = null;

        backgroundCamera.targetTexture = null;
        DestroyImmediate(rt);

        byte[] bytes = snapshot.EncodeToPNG();

        // dataPath points at the Assets folder, so going up one level makes snapshotFolder resolve
        // from the project root.
        string snapshotEditorPath = Application.dataPath + "/../" + snapshotFolder + levelName + snapshotSufix + ".png";

        File.WriteAllBytes(snapshotEditorPath, bytes);

        return snapshotFolder + levelName + snapshotSufix + ".png";
    }

    public void RuntimeRender(System.Action callback, int index)
    {
        renderCallBack = callback;
        spriteRenderIndex = index;

        RenderThread();
    }

    /// <summary>
    /// The index and callback are kept in fields. Calling RuntimeRender again before OnPostRender
    /// runs therefore replaces them for the capture already in flight.
    /// </summary>
    void RenderThread()
    {
        currentBackgroundSprite = spriteRenderIndex;
        renderCallback = renderCallBack;

        backgroundCamera.enabled = true;

        StartCoroutine(OnPreRender());
    }

    IEnumerator OnPreRender()
    {
        yield return new WaitForEndOfFrame();

        RenderTexture renderTexture = new RenderTexture(DisplayResolution, DisplayResolution, 1);

        // The waits give the enabled camera frames to render into its new target before the pixels
        // are read.
        backgroundCamera.targetTexture = renderTexture;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        RenderTexture.active = backgroundCamera.targetTexture;

        snapshot = new Texture2D(backgroundCamera.targetTexture.width, backgroundCamera.targetTexture.height, TextureFormat.RGB24, false);
        snapshot.ReadPixels(new Rect(0, 0, backgroundCamera.targetTexture.width, backgroundCamera.targetTexture.height), 0, 0);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        snapshot.Apply();

        yield return new WaitForEndOfFrame();

        StartCoroutine(OnPostRender());
    }

    void DeleteOldTexture()
    {
        lastTextureAdded++;
        if (lastTextureAdded >= 2)
        {
            DestroyImmediate(texture2DCache[0]);
            DestroyImmediate(renderTextureCache[0]);

            texture2DCache[0] = texture2DCache[1];
            renderTextureCache[0] = renderTextureCache[1];

            lastTextureAdded--;
        }

        renderTextureCache[lastTextureAdded] = backgroundCamera.targetTexture;
        texture2DCache[lastTextureAdded] = snapshot;
    }

    IEnumerator OnPostRender()
    {
        yield return new WaitForEndOfFrame();

        BackgroundRenderers[currentBackgroundSprite].material.mainTexture = snapshot;

        backgroundCamera.enabled = false;

        DeleteOldTexture();

        renderCallback();
    }
}
