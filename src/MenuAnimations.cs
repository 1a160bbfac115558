/// <summary>
/// Holds the animation names used for zooming a menu in and out.
/// </summary>
public class MenuAnimations
{
    public static string ZOOM_IN = "ZoomIn";
    public static string ZOOM_OUT = "ZoomOut";
}
