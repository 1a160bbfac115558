/*
 * Toggles between portrait and upside-down portrait; any other current orientation switches to
 * portrait.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OrientationChangeButton : MonoBehaviour {

    public void ChangeOrientation()
    {
        if ( Screen.orientation == ScreenOrientation.Portrait )
        {
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }
}
