using UnityEngine;

/// <summary>
/// Shifts this object horizontally by an offset chosen from the screen aspect, to fit different
/// screen shapes.
/// </summary>
public class MainMenuLevelSelectionPivotPositioner : MonoBehaviour
{
    /// <summary>
    /// Each entry is width over height in portrait and the x offset for that ratio; values between
    /// entries are interpolated.
    /// </summary>
    readonly Vector2[] aspectRatioAndValue = new Vector2[8] // Setting a value based upon aspect Ratio. Add Value to fix misc offsetment of G.Objects
    {
        new Vector2(1.000f, -3.03f), //=> 1:1   aspect ratio - "4:4"
        new Vector2(0.750f, -1.46f), //=> 3:4,  aspect ratio - "1.33" // This is the R.M.R
        new Vector2(0.666f, -0.52f), //=> 2:3,  aspect ratio - "1.5"
        new Vector2(0.625f, 0.00f),  //=> 10:16, aspect ratio - "1.6"
        new Vector2(0.5625f, 0.68f), //=> 9:16, aspect ratio - "1.77"
        new Vector2(0.5f, 1.76f),    //=> 1:2,  aspect ratio - "2:0"
        new Vector2(0.461f, 2.57f),  //=> 9:19.5,aspect ratio - "2.16"
        new Vector2(0.428f, 3.39f)   //=> 11:25.4, aspect ratio - "2.309"
       
    };
    void Start()
    {
        float screenAspectRatio = Camera.main.aspect;
        if (screenAspectRatio > 1) // we need to know if its in landscape mode, if is, invert the value
        {
           // Landscape ratios are inverted so lookup always uses the portrait form below 1.
           screenAspectRatio = 1 / screenAspectRatio;
        }

        // The offset is subtracted from the current x, so it is applied once at start.
        transform.position = new Vector3(transform.position.x + (- GetOffsetValue(screenAspectRatio)), transform.position.y, transform.position.z);
    }

    float GetOffsetValue(float aspectRatio)
    {
        if (aspectRatio > 1) // Just for safeness, in case somehow in landscape mode
        {
            Debug.Log("Device with wrong orientation. Aspect Ratio: " + aspectRatio);
            return aspectRatioAndValue[0].y;
        }
        //put the aspect ratio in the middle of the values you have. 
        float upperBound = float.MaxValue; // will be used for lerp lateri
        int upperindex = -1;
        float lowerBound = float.MinValue; // will be used for lerp lateri
        int lowerIndex = -1;
        for (int i = 0; i < aspectRatioAndValue.Length; i++) // search between the arrays
        {
            // Finds the nearest table ratio at or above the screen ratio and the nearest at or
            // below it.
            if (aspectRatioAndValue[i].x >= aspectRatio && aspectRatioAndValue[i].x < upperBound) // the first index greater than your Aspect is the Upper Bound
            {                                                                                // and the last aspect Ratio less than your aspect is the lower bound.
                upperBound = aspectRatioAndValue[i].x;
                upperindex = i;
            }
            if (aspectRatioAndValue[i].x <= aspectRatio && aspectRatioAndValue[i].x > lowerBound)
            {
                lowerBound = aspectRatioAndValue[i].x;
                lowerIndex = i;
            }
        }

        // Narrower than every table entry: uses the narrowest entry's offset.
        if (lowerIndex == -1) // Lower bound is for the deviced with ARs lower than the array)
        {
            Debug.Log("Device with Unpredictedly Low aspect Ratio. Aspect Ratio: " + aspectRatio);
            return aspectRatioAndValue[aspectRatioAndValue.Length - 1].y;
        }

        // An exact match finds the same entry for both bounds; this also avoids dividing by zero
        // below.
        if (upperindex == lowerIndex)
            return aspectRatioAndValue[upperindex].y; // if the offset is the same as max supported, just return it.

        float boundsValue = aspectRatioAndValue[upperindex].x - aspectRatioAndValue[lowerIndex].x;

        float graphicAmount = aspectRatio - aspectRatioAndValue[lowerIndex].x;

        // Linear interpolation. Example: ratio 0.6 between 0.5625 (0.68) and 0.625 (0.00) gives
        // 0.6 of the way, about 0.27.
        float boundsLerpPercentualDifference = graphicAmount / boundsValue; // now the abs offset (Less than 1)

        float offsetValue = (aspectRatioAndValue[upperindex].y - aspectRatioAndValue[lowerIndex].y) * boundsLerpPercentualDifference 
                            + aspectRatioAndValue[lowerIndex].y;
        return offsetValue;
    }
}
