/*
 * Scales a video rect uniformly to fit the canvas, and redoes it each time
 * CanvasOrientationController reports a rescale. It subscribes in Awake so the handler is attached
 * before the controller raises the event.
 */
using UnityEngine;

public class VideoScaler : MonoBehaviour 
{
    [SerializeField] private CanvasOrientationController canvasOrientation;

    private RectTransform canvasRectTransform;
    private RectTransform rectTransform;

	void Awake () 
    {
        rectTransform = GetComponent<RectTransform>();
        canvasRectTransform = canvasOrientation.GetComponent<RectTransform>();

        canvasOrientation.onCanvasRescaled += FitInCanvas;
	}

    void OnDestroy()
    {
        canvasOrientation.onCanvasRescaled -= FitInCanvas;
    }

    private void FitInCanvas()
    {
        float aspectRatio = canvasRectTransform.sizeDelta.x / canvasRectTransform.sizeDelta.y;

        float scaleValue = 1;

        // A wide canvas matches widths and any other matches heights: a 1920x1080 canvas over a
        // 1280-wide video gives scale 1.5.
        if(aspectRatio > 1)
        {
            scaleValue = canvasRectTransform.sizeDelta.x / rectTransform.sizeDelta.x;
        }
        else
        {
            scaleValue = canvasRectTransform.sizeDelta.y / rectTransform.sizeDelta.y;
        }  

        rectTransform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
    }
}
