// Stand-in for UnityEngine.ScreenOrientation: the device orientations.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3
    }
}
