/*
 * Exercises the camera and per-object visual behaviours by dispatching events or calling their
 * methods, stepping EngineHost frames, then reading transforms, anchors, clip planes or private
 * fields. Level tests start a running level through GameSceneHarness and use its scene camera and
 * UI; the others build objects themselves, keeping them inactive while private fields are set so
 * the components wake with them filled in. Positions are compared within 0.001 by Near and angles
 * to a few decimals, using DeltaAngle where 0 may read as 360.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The camera and rendering events in a running level (GameSceneHarness): SceneRenderEventDispatcher
/// sends FOCUS / ZOOM / ROTATE / SHAKE / FLASH / FOLLOW_TARGET and SceneRenderer moves the scene camera
/// in LateUpdate; and the behaviours that act on one object (model render, portrait set-up, frames,
/// shakes, fades and spins), each called as its caller calls it.
/// </summary>
public class CameraTests : EngineTest
{

    private static void RenderImage(ScreenFlash flash)
    {
        // The engine calls OnRenderImage after the camera renders; the stand-in does not render.
        typeof(ScreenFlash).GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(flash, new object[] { new RenderTexture(4, 4, 0), new RenderTexture(4, 4, 0) });
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // Compares the length of the difference, so small errors on several axes together must
        // still stay under 0.001.
        Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void SceneRenderEventsFocusZoomTurnShakeFlashAndFollowTheCamera()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        Transform camera = game.SceneCamera.transform;
        ScreenFlash flash = camera.GetComponent<ScreenFlash>();

        SceneRenderEventDispatcher.DispatchFocusEvent(2f, new Vector3(1f, 2f, 0f));
        EngineHost.RunFor(1f);
        // Focus factor 2 halves the default distance: z goes from -13 to -6.5, with x and y on the
        // focus point.
        Near(new Vector3(1f, 2f, -6.5f), camera.position);

        SceneRenderEventDispatcher.DispatchZoomEvent(4f);
        EngineHost.RunFor(1.1f);
        // Zoom 4 gives -13 / 4 = -3.25, and x and y are back at 0 after the focus.
        Near(new Vector3(0f, 0f, -3.25f), camera.position);
        SceneRenderEventDispatcher.DispatchResetZoomEvent();
        EngineHost.RunFor(1.1f);
        Near(new Vector3(0f, 0f, -13f), camera.position);

        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ROTATE, new SceneRotationEventData { degrees = 90f, duration = 0.5f });
        EngineHost.RunFor(0.6f);
        Assert.Equal(90f, camera.localEulerAngles.z, 2);
        SceneRenderEventDispatcher.DispatchResetRotationEvent(0.3f);
        EngineHost.RunFor(0.5f);
        // DeltaAngle turns a reading of 360 into 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, camera.localEulerAngles.z), 2);

        // Following keeps the camera on the target along the target's up axis.
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(3f, 1.5f, 0f);
        SceneRenderEventDispatcher.DispatchFollowtargetEvent(target);
        EngineHost.RunFor(1.1f);
        // Target at (3, 1.5) with an unrotated up axis: only y follows, so the camera sits at (0,
        // 1.5, -13).
        Near(new Vector3(0f, 1.5f, -13f), camera.position);
        target.position = new Vector3(3f, 4f, 0f);
        EngineHost.RunFor(1.1f);
        Assert.Equal(4f, camera.position.y, 2);
        // A reset focus (the player stops) moves the camera back to its default position and ends following.
        GameEventManager.Instance.DispatchEvent(SceneRenderEvent.RESET_FOCUS);
        EngineHost.RunFor(1.1f);
        target.position = new Vector3(3f, 6f, 0f);
        EngineHost.RunFor(1.1f);
        // Once the reset has settled, moving the target to y = 6 leaves the camera at its default.
        Near(new Vector3(0f, 0f, -13f), camera.position);

        SceneRenderEventDispatcher.DispatchShakeEvent(30f, 0.5f);
        float moved = 0f;
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Frame();
            // The largest offset over 20 frames is kept, since a shake may pass through the rest
            // position on any one frame.
            moved = Mathf.Max(moved, (camera.position - new Vector3(0f, 0f, -13f)).magnitude);
        }
        Assert.True(moved > 0.01f);
        EngineHost.RunFor(0.5f);
        Near(new Vector3(0f, 0f, -13f), camera.position);

        SceneRenderEventDispatcher.DispatchFlashEvent();
        EngineHost.Frames(10);
        // Ten frames into the flash the material's exposure must be raised; a second later the
        // component has disabled itself.
        RenderImage(flash);
        Assert.True(flash.screenFlashMaterial.GetFloat("_AdditiveExposure") > 0f);
        EngineHost.RunFor(1f);
        Assert.False(flash.enabled);
        Assert.Empty(errors);
    }

    [Fact]
    public void ACancelledWorldRotationStopsRotateStepsUntilTheNextStart()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        Transform camera = game.SceneCamera.transform;

        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, 30f);
        EngineHost.Frame();
        // One frame is enough for a world-rotation step to turn the camera.
        Assert.Equal(30f, camera.localEulerAngles.z, 2);
        GameEventManager.Instance.DispatchEvent(RotationEvent.CANCEL_WORLD_ROTATION, new object[] { Direction.RIGHT, 1 });
        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, 30f);
        // After the cancel the next step is ignored and the camera settles back to 0 within 0.5 s.
        EngineHost.RunFor(0.5f);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, camera.localEulerAngles.z), 2);

        GameEventManager.Instance.DispatchEvent(RotationEvent.START_WORLD_ROTATION);
        GameEventManager.Instance.DispatchEvent(RotationEvent.ON_ROTATE_WORLD, -100f);
        EngineHost.Frame();
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISH_WORLD_ROTATION, new object[] { Direction.LEFT, 1 });
        EngineHost.RunFor(0.6f);
        // The finish event sets the resting angle: after the -100 step and a LEFT finish with
        // count 1, the camera rests at 180.
        Assert.Equal(180f, camera.localEulerAngles.z, 2);
        SceneRenderEventDispatcher.DispatchChangeRotationEvent(90f);
        EngineHost.Frame();
        // A direct rotation change applies within one frame.
        Assert.Equal(90f, camera.localEulerAngles.z, 2);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheModelRenderFollowsThePlayerAndFadesAtPortals()
    {
        GameObject renderObject = new GameObject("ModelRenderer");
        // Inactive until every reference is set, so Awake and OnEnable run with them in place.
        renderObject.SetActive(false);
        ModelRenderer model = renderObject.AddComponent<ModelRenderer>();
        model.spriteDisplay = GameSceneHarness.Child(renderObject, "Display").AddComponent<SpriteRenderer>();
        model.spriteDisplayClone = GameSceneHarness.Child(renderObject, "Clone").AddComponent<SpriteRenderer>();
        model.modelCamera = GameSceneHarness.Child(renderObject, "ModelCamera").AddComponent<Camera>();
        // A material with no shader serves as the template; the renderer must put the model
        // camera's target texture into its _Sprite slot.
        model.spriteDisplayMaterialTemplate = new Material((Shader)null);
        model.FollowTarget = new GameObject("Player").transform;
        model.FollowTarget.position = new Vector3(2f, 3f, 0f);
        model.FollowTarget.eulerAngles = new Vector3(0f, 0f, 90f);
        model.RelativeTargetOffset = new Vector2(1f, 0f);
        renderObject.SetActive(true);
        EngineHost.Frame();

        Assert.Same(model.modelCamera.targetTexture, model.spriteDisplay.sharedMaterial.GetTexture("_Sprite"));
        Assert.Equal(2f, model.spriteDisplay.transform.localScale.x);
        Assert.Equal(2f, model.transform.position.x, 3);
        // The offset (1, 0) turned 90° by the target's rotation becomes (0, 1), so the renderer
        // sits at (2, 3) + (0, 1) = (2, 4).
        Assert.Equal(4f, model.transform.position.y, 3);

        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_ANIMATION_START);
        EngineHost.RunFor(0.5f);
        // Halfway through the portal fade the far clip plane is between its full value 2 and 0;
        // after about a second it reaches 0.
        Assert.InRange(model.modelCamera.farClipPlane, 0.01f, 1.99f);
        EngineHost.RunFor(0.6f);
        Assert.Equal(0f, model.modelCamera.farClipPlane, 3);
        GameEventManager.Instance.DispatchEvent(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED);
        // The finished event restores the far plane at once, without a frame.
        Assert.Equal(2f, model.modelCamera.farClipPlane);
        Assert.Empty(errors);
    }

    [Fact]
    public void PortraitSetUpTurnsTheCamerasAndTheCanvas()
    {
        Camera main = new GameObject("Main").AddComponent<Camera>();
        main.tag = "MainCamera";
        GameObject perspective = new GameObject("Perspective");
        perspective.SetActive(false);
        perspective.AddComponent<Camera>();
        CameraPortraitAspectController aspect = perspective.AddComponent<CameraPortraitAspectController>();
        Set(aspect, "setRotationPerOrientation", true);
        perspective.SetActive(true);
        // The vertical field of view matching a horizontal 120°, since tan(120° / 2) = tan(60°),
        // at the main camera's aspect.
        float vertical = 2f * Mathf.Atan(Mathf.Tan(60f * Mathf.Deg2Rad) / main.aspect) * Mathf.Rad2Deg;
        Assert.Equal(vertical, perspective.GetComponent<Camera>().fieldOfView, 3);
        Assert.Equal(90f, perspective.transform.eulerAngles.z, 3);

        Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
        canvasObject.AddComponent<Canvas>();
        CanvasOrientationController orientation = canvasObject.AddComponent<CanvasOrientationController>();
        orientation.UICamera = uiCamera;
        int rescaled = 0;
        orientation.onCanvasRescaled += () => rescaled++;
        EngineHost.Frame();
        RectTransform rect = (RectTransform)canvasObject.transform;
        Assert.Equal(270f, rect.eulerAngles.z, 3);
        // The canvas is turned 270° and sized to the camera's view on its side: 2 ×
        // orthographicSize across and 2 × orthographicSize × aspect down.
        Assert.Equal(new Vector2(uiCamera.orthographicSize * 2f, uiCamera.orthographicSize * 2f * uiCamera.aspect), rect.sizeDelta);
        // onCanvasRescaled fires once in the first frame.
        Assert.Equal(1, rescaled);
        Assert.Empty(errors);
    }

    [Fact]
    public void FramesOpenAndCloseByTheirAnchors()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        UIFramesController frames = game.UI.GetComponent<UIFramesController>();
        RectTransform canvas = (RectTransform)game.UI.transform;
        RectTransform left = (RectTransform)game.UI.transform.Find("FrameLeft");
        RectTransform right = (RectTransform)game.UI.transform.Find("FrameRight");
        // The share of canvas width on each side of a centred square: a 2000 × 1000 canvas gives
        // (2000 - 1000) / 2000 / 2 = 0.25.
        float open = (canvas.rect.width - canvas.rect.height) / canvas.rect.width / 2f;
        Assert.Equal(0.6f, left.anchorMax.x, 3);
        Assert.Equal(-0.1f, right.anchorMin.x, 3);

        frames.Open();
        EngineHost.RunFor(1.1f);
        Assert.Equal(open, left.anchorMax.x, 3);
        // Each frame keeps a width of 0.75 in anchor units while it opens.
        Assert.Equal(open - 0.75f, left.anchorMin.x, 3);
        Assert.Equal(1f - open, right.anchorMin.x, 3);
        Assert.True(AudioManager.Instance.IsPlaying(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.FF_FRAME_OPENING]));

        frames.Close();
        EngineHost.RunFor(1.1f);
        Assert.Equal(0.6f, left.anchorMax.x, 3);
        // Close puts both frames back at their starting anchors.
        Assert.Equal(-0.1f, right.anchorMin.x, 3);
        Assert.Empty(errors);
    }

    [Fact]
    public void ObjectEffectsSpinShakeFadeAndTurn()
    {
        GameObject spinner = new GameObject("Spinner");
        Set(spinner.AddComponent<UIRotatableElement>(), "speed", 90f);
        EngineHost.RunFor(0.5f);
        // 90° per second for 0.5 s gives 45°.
        Assert.Equal(45f, spinner.transform.eulerAngles.z, 1);

        GameObject shaken = new GameObject("Shaken");
        GameObjectShakeBehaviour shake = shaken.AddComponent<GameObjectShakeBehaviour>();
        shake.Shake(0.5f, 0.2f, 0.05f);
        float far = 0f;
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Frame();
            far = Mathf.Max(far, shaken.transform.localPosition.magnitude);
        }
        Assert.True(far > 0.001f);
        EngineHost.RunFor(0.5f);
        // After the shake ends, the object is exactly back at the origin, not just near it.
        Assert.Equal(Vector3.zero, shaken.transform.localPosition);
        // The default two-second shake jitters about the origin, at most 0.06 on each axis.
        shake.Shake();
        for (int i = 0; i < 120; i++)
        {
            EngineHost.Frame();
            Assert.True(shaken.transform.localPosition.magnitude < 0.09f, shaken.transform.localPosition.ToString());
        }

        GameObject arrow = new GameObject("Arrow");
        arrow.SetActive(false);
        SpriteRenderer sprite = arrow.AddComponent<SpriteRenderer>();
        TweenAlphaBehaviour fade = arrow.AddComponent<TweenAlphaBehaviour>();
        Set(fade, "alphaTarget", 0.8f);
        Set(fade, "duration", 0.5f);
        int shown = 0, hidden = 0;
        // The callbacks are fresh events set before activation; each must fire once, one for Show
        // and one for Hide.
        Set(fade, "showCallback", new UnityEvent());
        Set(fade, "hideCallback", new UnityEvent());
        Get<UnityEvent>(fade, "showCallback").AddListener(() => shown++);
        Get<UnityEvent>(fade, "hideCallback").AddListener(() => hidden++);
        arrow.SetActive(true);
        fade.Show();
        EngineHost.RunFor(0.6f);
        Assert.Equal(0.8f, sprite.color.a, 3);
        fade.Hide();
        EngineHost.RunFor(0.6f);
        Assert.Equal(0f, sprite.color.a, 3);
        Assert.Equal((1, 1), (shown, hidden));

        // A tower's move turns its remote objects 60° per tile (TowerBehaviour.AnimateToPosition).
        GameObject gear = new GameObject("Gear");
        TweenRemoteAnimatedObject remote = gear.AddComponent<TweenRemoteAnimatedObject>();
        Set(remote, "inverseAnimation", true);
        EngineHost.Frame();
        remote.SetAnimationParameters(0.5f, Ease.Equation.Linear, 1f);
        remote.PlayAnimation();
        EngineHost.RunFor(0.6f);
        // With inverseAnimation, one tile turns by -60°, which reads as 300.
        Assert.Equal(300f, gear.transform.eulerAngles.z, 1);
        remote.SetAnimationDirection(-1f);
        remote.SetAnimationParameters(0.5f, Ease.Equation.Linear, 2f);
        remote.PlayAnimation();
        EngineHost.RunFor(0.6f);
        // Direction -1 reverses the inverse turn: 2 tiles add 120°, and 300 + 120 = 420 reads as
        // 60.
        Assert.Equal(60f, gear.transform.eulerAngles.z, 1);
        Assert.Empty(errors);
    }
}
