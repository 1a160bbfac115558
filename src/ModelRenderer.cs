/*
 * Renders a model through modelCamera into a square render texture and shows it on two sprite
 * renderers, each with its own copy of the template material. SetupProperties, run from Awake,
 * sizes the camera and sprites from BoundingBoxSize, and Start then saves the camera's far plane
 * as the default. Every LateUpdate clears the texture and, when FollowTarget is set, places this
 * object at a rotated offset from it. Portal and reset events from GameEventManager tween or
 * restore the far plane.
 */
using System;
using UnityEngine;

public class ModelRenderer : MonoBehaviour, IGameEventListener
{
    [Header("Displacement")]
    public Transform FollowTarget;
    public Vector2 RelativeTargetOffset;

    [Header("Local References")]
    public SpriteRenderer spriteDisplay;
    public SpriteRenderer spriteDisplayClone;

    public Camera modelCamera;
    public Transform modelCameraAnchor;

    [Header("Project References")]
    public Material spriteDisplayMaterialTemplate;

    Transform modelCameraTr;

    RenderTexture finalModelRender;

    Transform tr;
    PotaTween potaTween;

    [Header("Properties")]
    [Tooltip("Sprie Display Scale, keep it the low as possible.")]
    public float BoundingBoxSize = 2f;

    [Tooltip("Internal resolution for the display render texture that is attached into the material.")]
    public int DisplayResolution = 1024;

    float defaultCameraFar = 2f;

    Enum[] eventsToRegister = { 
        PlayerEvent.ENTER_PORTAL_ANIMATION_START, 
        PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED, 

        RotationEvent.WORLD_ROTATION,

        PlayerEvent.MODEL_RENDER_RESET
    };

    void Awake()
    {
        tr = GetComponent<Transform>();
        modelCameraTr = modelCamera.GetComponent<Transform>();

        SetupProperties();
        Register();
    }

    void Start()
    {
        potaTween = PotaTween.Create(gameObject, 0);

        // Awake runs first, so this saves the far plane that SetupProperties set, which equals
        // BoundingBoxSize.
        defaultCameraFar = modelCamera.farClipPlane;
    }

    void OnDestroy()
    {
        Unregister();
        // The render texture and the two material instances made in SetupProperties are released with it.
        Destroy(finalModelRender);
        Destroy(spriteDisplay.sharedMaterial);
        Destroy(spriteDisplayClone.sharedMaterial);
    }

    void UpdateCameraAnchorRotationTangent(Vector2 tangentRotation)
    {
        if(modelCameraAnchor)
        {
            modelCameraAnchor.localRotation = Quaternion.Euler(tangentRotation.x, tangentRotation.y, tr.localEulerAngles.z);
        }
    }

    public void SetupProperties()
    {
        finalModelRender = new RenderTexture(DisplayResolution, DisplayResolution, 32, RenderTextureFormat.ARGB32);
        modelCamera.targetTexture = finalModelRender;

        spriteDisplayClone.material = new Material(spriteDisplayMaterialTemplate);
        // Assigning .material first makes sharedMaterial return that new instance, so the texture
        // goes onto this renderer's copy alone.
        spriteDisplayClone.sharedMaterial.SetTexture("_Sprite", finalModelRender);
        spriteDisplayClone.transform.localScale = Vector3.one * BoundingBoxSize;

        spriteDisplay.material = new Material(spriteDisplayMaterialTemplate);
        spriteDisplay.sharedMaterial.SetTexture("_Sprite", finalModelRender);
        spriteDisplay.transform.localScale = Vector3.one * BoundingBoxSize;

        // Camera and sprites share one cube. With a BoundingBoxSize of 2, the camera sits at local
        // z -1, sees a 2 by 2 area through orthographic size 1, and clips at distance 2, reaching
        // z 1.
        modelCameraTr.localPosition = new Vector3(0, 0, -BoundingBoxSize * .5f);
        modelCamera.orthographicSize = BoundingBoxSize * .5f;
        modelCamera.farClipPlane = BoundingBoxSize;
    }

    void LateUpdate()
    {
        // Clears colour and depth to transparent black each frame, before the camera renders into
        // the texture.
        RenderTexture.active = finalModelRender;
        GL.Clear(true, true, new Color(0, 0, 0, 0));

        if (FollowTarget != null)
        {
            var displacement = new Vector3();
            // Rotates RelativeTargetOffset by the target's local z angle, converted to radians.
            // For example, an offset of (1, 0) at 90 degrees gives a displacement of (0, 1).
            float angle = FollowTarget.localEulerAngles.z / 360f * Mathf.PI * 2f;
            displacement.x = RelativeTargetOffset.x * Mathf.Cos(angle) - RelativeTargetOffset.y * Mathf.Sin(angle);
            displacement.y = RelativeTargetOffset.y * Mathf.Cos(angle) + RelativeTargetOffset.x * Mathf.Sin(angle);

            tr.position = FollowTarget.position + displacement;
        }
    }

    #region IGameEventListener methods
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, System.Object sender = null)
    {
        // Inactive objects ignore events, which matches what IsListening reports.
        if (!gameObject.activeInHierarchy)
            return;

        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_START))
        {
            StartPlayerPortalFadingAnimation();
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
        {
            ResetModelCameraValuesToDefault();
        }
        else if (EnumUtils.IsEquals(gameEvent, PlayerEvent.MODEL_RENDER_RESET))
        {
            ResetModelCameraValuesToDefault();
        }
    }
    #endregion

    public void StartPlayerPortalFadingAnimation()
    {
        potaTween.Clear();
        potaTween.SetFloat(1, 0f);
        potaTween.SetDuration(1f);
        potaTween.SetEaseEquation(Ease.Equation.LINEAR_TO_EASE_OUT);
        potaTween.UpdateCallback(PortalFadinCallback);
        potaTween.Play();
    }

    public void PortalFadinCallback()
    {
        float currentValue = potaTween.Float.Value;

        // The far plane is the tween's current value times the default saved in Start. As that
        // value moves toward 0, the far plane closes in on the camera and clips the model from the
        // back.
        modelCamera.farClipPlane = currentValue * defaultCameraFar;
    }

    public void ResetModelCameraValuesToDefault()
    {
        // Both the portal end and the reset event restore the saved far plane, which ends any
        // clipping.
        modelCamera.farClipPlane = defaultCameraFar;
    }
}
