/*
 * Shows a smoothed frame-time and FPS label in the top-left corner, in develop builds only.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Awake()
    {
        this.enabled = ScriptableObjectsCache.CONFIG.buildType == BuildType.DEVELOP;
    }

    void Update()
    {
        // A moving average: each frame moves deltaTime a tenth of the way toward the latest
        // unscaled frame time.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();
        
        // Uses integer division, so at a screen height of 1080 the label box is 21 pixels high and
        // the font is 43.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 50;
        style.normal.textColor = Color.white;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
