/*
 * Sizes a UI RectTransform to fill a camera's view, swapping width and height for portrait. For a
 * Canvas, portrait computes the visible area of an orthographic or perspective camera. For a
 * RectTransform without a Canvas, it rotates the camera 90 degrees and swaps the rect's size.
 * Landscape acts only on an orthographic camera with a Canvas and otherwise changes nothing.
 */
using UnityEngine;

public class CanvasUtils{

    public static void ResizeCanvasToPortrait(Camera uiCamera, RectTransform rectTransform)
    {
        if (uiCamera.orthographic)
        {
            if (rectTransform.GetComponent<Canvas>() != null)
            {
                OrthographicResizeToPortrait(uiCamera, rectTransform.GetComponent<Canvas>());

            }
            else
            {
                OrthographicResizeToPortrait(uiCamera, rectTransform);
            }
        }
        else
        {
            if (rectTransform.GetComponent<Canvas>() != null)
            {
                PerspectiveResizeToPortrait(uiCamera, rectTransform.GetComponent<Canvas>());

            }
            else
            {
                // A perspective camera without a Canvas takes the same rotate-and-swap path as the
                // orthographic one.
                OrthographicResizeToPortrait(uiCamera, rectTransform);
            }
        }
    }

    public static void ResizeCanvasToLandscape(Camera uiCamera, RectTransform rectTransform)
    {
        if (uiCamera.orthographic)
        {
            if (rectTransform.GetComponent<Canvas>() != null)
            {
                OrthographicResizeToLandscape(uiCamera, rectTransform.GetComponent<Canvas>());

            }
        }
    }


    private static void OrthographicResizeToLandscape(Camera uiCamera, Canvas canvas)
    {
        // The visible height is twice orthographicSize. For example, size 5 and aspect 16:9 give
        // 10 high by about 17.78 wide.
        float cameraHeight = uiCamera.orthographicSize * 2;
        float cameraWidth = cameraHeight * uiCamera.aspect;
        RectTransform rect = canvas.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(cameraWidth, cameraHeight);
    }

    private static void OrthographicResizeToPortrait(Camera uiCamera, Canvas canvas)
    {
        float cameraHeight = uiCamera.orthographicSize * 2;
        float cameraWidth = cameraHeight * uiCamera.aspect;
        RectTransform rect = canvas.GetComponent<RectTransform>();
        // This is the same visible area as landscape but stored swapped, so size 5 at 16:9 gives a
        // rect 10 wide by about 17.78 tall.
        rect.sizeDelta = new Vector2(cameraHeight, cameraWidth);
    }

    private static void OrthographicResizeToPortrait(Camera uiCamera, RectTransform rectTransform)
    {
        //Rotate the camera
        uiCamera.transform.rotation = Quaternion.Euler(0, 0, 90);
        // This assumes the anchors stretch over the parent and sizeDelta starts at zero, so
        // rect.size equals the parent size. A 1920x1080 rect then gets sizeDelta (-840, 840) and a
        // final size of 1080x1920.
        rectTransform.sizeDelta = new Vector2(rectTransform.rect.size.y - rectTransform.rect.size.x, rectTransform.rect.size.x - rectTransform.rect.size.y);
    }

    private static void PerspectiveResizeToPortrait(Camera uiCamera, Canvas canvas)
    {
        float cameraAspectRatio = uiCamera.aspect;

        float distanceToTarget = Mathf.Abs(canvas.transform.position.z - uiCamera.transform.position.z);

        float halfFieldOfView = uiCamera.fieldOfView * .5f;

        //get target height according to field of view
        float cameraHeight = Mathf.Ceil(Mathf.Abs(Mathf.Tan(halfFieldOfView * Mathf.Deg2Rad) * distanceToTarget));

        //get width according to camera aspect ratio
        float cameraWidth = Mathf.Ceil(cameraHeight * cameraAspectRatio);

        RectTransform rect = canvas.GetComponent<RectTransform>();
        // cameraHeight and cameraWidth are half extents, each rounded up, so they are doubled here
        // and stored swapped. A 60° field of view at distance 10 with 16:9 gives 6 and 11, so
        // sizeDelta is (12, 22).
        rect.sizeDelta = new Vector2(cameraHeight * 2, cameraWidth * 2);

    }

}
