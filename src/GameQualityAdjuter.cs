/*
 * Measures the frame rate for a short time, turns it into a quality level and then loads the main
 * menu. Start skips measuring when the quality level is already below the top one. Otherwise
 * Update averages the frame time until fpsMeasureTime has passed. CalculateBestQuality maps that
 * FPS to a scale factor from FPS_RESOLUTION_PERCENTAGE and multiplies Screen.dpi by it.
 * CalculateClosestDPI returns the index of the nearest FIXED_DPI_RESOLUTION entry, and Update
 * passes that index to SetQualityLevel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameQualityAdjuter : MonoBehaviour
{
    /// <summary>
    /// Entries are in rising order. CalculateClosestDPI walks down from the last one and stops as
    /// soon as the distance starts growing, so it depends on that order.
    /// </summary>
    public static readonly int[] FIXED_DPI_RESOLUTION = new int[] {
        200,
        220,
        240,
        260,
        280,
        300,
        320
    };

    public static readonly Dictionary<int, float> FPS_RESOLUTION_PERCENTAGE = new Dictionary<int, float>(){
        // FPS | Percentage
        { 14, .65f },
        { 18, .7f },
        { 21, .8f },
        { 24, .9f },
        { 27, 1f },
    };

    public float fpsMeasureTime = 1;

    float deltaTime = 0.0f;
    float currentTimeToAdjust = 0;

    bool adjustingFps = false;

    // Start is called before the first frame update
    void Start()
    {
        adjustingFps = true;

        // Any level below the last counts as already adjusted, so measuring runs only at the top
        // level.
        if (QualitySettings.GetQualityLevel() < QualitySettings.names.Length - 1)
        {
            adjustingFps = false;

            SceneManager.LoadScene(SceneNames.MAIN_MENU);

            Debug.Log("Quality already adjusted to: " + QualitySettings.GetQualityLevel() + " from: " + QualitySettings.names.Length);
        }
    }

    int CalculateBestQuality(float fps)
    {
        int recommendedFPS = FPS_RESOLUTION_PERCENTAGE.Keys.ToArray()[FPS_RESOLUTION_PERCENTAGE.Count - 1];

        // If the FPS is greater than the highest listed fps, return best quality
        if (fps > recommendedFPS)
        {
            return QualitySettings.names.Length - 1;
        }

        int[] key_list = FPS_RESOLUTION_PERCENTAGE.Keys.ToArray();

        // Walks the keys from last to first and keeps the smallest key not below fps. For example,
        // fps 20 passes 27, 24 and 21, then breaks at 18, giving 21 and a factor of .8; fps 10
        // ends at 14.
        for (int i = key_list.Length - 1; i >= 0; i--)
        {
            int fps_key = key_list[i];

            if (fps > fps_key)
                break;

            recommendedFPS = fps_key;
        }

        Debug.Log("FPS detected is: " + fps + " recommended fps is: " + recommendedFPS);

        float screenDPI = Screen.dpi;
        float bestDPI = screenDPI * FPS_RESOLUTION_PERCENTAGE[recommendedFPS];

        Debug.Log("Best DPI is: " + bestDPI + " native is: " + screenDPI + " recommended fps is: " + recommendedFPS);

        return CalculateClosestDPI(bestDPI);
    }

    int CalculateClosestDPI(float bestDPI)
    {
        int closestIndex = FIXED_DPI_RESOLUTION.Length - 1;
        float distanceToClosestIndex = Mathf.Abs(bestDPI - FIXED_DPI_RESOLUTION[closestIndex]);
        
        // With bestDPI 260.8 (326 times .8), it moves from 320 through 300 and 280 to 260. It then
        // stops at 240 because 20.8 exceeds 0.8, returning index 3. On a tie it moves on to the
        // lower DPI, and a bestDPI of 0 walks down to index 0.
        for (int i = FIXED_DPI_RESOLUTION.Length - 2; i >= 0; i--)
        {
            int currentDPI = FIXED_DPI_RESOLUTION[i];
            float currentDistance = Mathf.Abs(bestDPI - currentDPI);

            if(distanceToClosestIndex < currentDistance)
            {
                break;
            }

            closestIndex = i;
            distanceToClosestIndex = currentDistance;
        }

        Debug.Log("Closest DPI to : " + bestDPI + " is " + FIXED_DPI_RESOLUTION[closestIndex]);

        return closestIndex;
    }

    // Update is called once per frame
    void Update()
    {
        if(adjustingFps)
        {
            // The window counts scaled time, while the FPS estimate below uses unscaled frame
            // time.
            currentTimeToAdjust += Time.deltaTime;

            float fps = 0;
            // Exponential moving average over about ten frames, so one slow frame shifts the
            // estimate only a little. It starts at the first frame's time, not at zero.
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * (deltaTime == 0 ? 1f : 0.1f);
            fps = 1.0f / deltaTime;

            if(currentTimeToAdjust > fpsMeasureTime)
            {
                int bestQuality = CalculateBestQuality(fps);

                Debug.Log("FPS: " + fps + " | DPI: " + Screen.dpi + " | Best quality : " + bestQuality);

                QualitySettings.SetQualityLevel(bestQuality, true);
                
                adjustingFps = false;

                SceneManager.LoadScene(SceneNames.MAIN_MENU);
            }
        }
    }
}
