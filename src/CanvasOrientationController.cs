/*
 * Sizes the UI canvas once at start from the cached configuration. Portrait mode rotates the
 * canvas and resizes it for portrait, and any other mode resizes it for landscape.
 */
using UnityEngine;

public class CanvasOrientationController : MonoBehaviour
{
    public delegate void OnCanvasRescaled();
    public event OnCanvasRescaled onCanvasRescaled; 

    GameConfigurationObject configurationObject;

    [SerializeField] private Camera uiCamera;
    public Camera UICamera
    {
        get
        {
            return uiCamera;
        }
        set
        {
            uiCamera = value;
        }
    }

    RectTransform rectTransform;

    void Start()
    {
        configurationObject = ScriptableObjectsCache.CONFIG;
        rectTransform = GetComponent<RectTransform>();

        if(configurationObject.PortraitMode)
        {
            rectTransform.rotation = Quaternion.Euler(0,0,TetragonConstants.Constants.CANVAS_PORTRAIT_ROTATION); 
            CanvasUtils.ResizeCanvasToPortrait(uiCamera, rectTransform);
        }
        else
        {
            CanvasUtils.ResizeCanvasToLandscape(uiCamera, rectTransform);
        }

        // The event is raised only after resizing, so subscribers such as VideoScaler read the
        // final canvas size.
        if (onCanvasRescaled != null) onCanvasRescaled();
    }
}
