/*
 * Moves the menu camera between four pivot transforms with a one-second tween, each destination
 * using its own animation curve, and reports the end of each move through a callback.
 * MainMenuManager's transitions rely on that callback to show the matching panel.
 */
using System;
using UnityEngine;

public class MenuCameraController : MonoBehaviour
{
    [Header("MainCamera Parent")]
    [SerializeField] GameObject cameraObject;
    [SerializeField] WiggleEffect wiggle;

    [Header("Camera Position Pivots")]
    [SerializeField] Transform newGamePosition;
    [SerializeField] Transform levelSelectionPosition;
    [SerializeField] Transform optionsPosition;
    [SerializeField] Transform creditsPosition;

    [Header("Camera Animation Curves")]
    [SerializeField] AnimationCurve toNewGameCurve;
    [SerializeField] AnimationCurve toLevelSelectionCurve;
    [SerializeField] AnimationCurve toOptionsCurve;
    [SerializeField] AnimationCurve toCreditsCurve;

    PotaTween cameraPotaTween;

    private void Awake()
    {
        // A single tween on the camera object is reused for every move.
        cameraPotaTween = PotaTween.Create(cameraObject, 0);
        wiggle.PlayTween();
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Vector3 equality in Unity tolerates tiny differences; when the camera already sits at the
    /// target, no tween runs and the callback is called synchronously before this method returns.
    /// </summary>
    public void MoveCameraToPosition(Vector3 newPosition, AnimationCurve curve, System.Action onFinishCallback) {
        if (cameraObject.transform.position == newPosition) {
            onFinishCallback();
            return;
        }

        // Clearing drops the previous move's settings; the new start point is the camera's current
        // position, so a move begun mid-flight continues from wherever the camera is.
        cameraPotaTween.Clear();
        cameraPotaTween.SetDuration(1.0f);
        cameraPotaTween.SetPosition(cameraObject.transform.position, newPosition, false, false);
        cameraPotaTween.SetCurve(curve);
        cameraPotaTween.Play(onFinishCallback);
    }

    public void MoveToNewGamePosition(Action onFinishCallback) {
        MoveCameraToPosition(newGamePosition.position, toNewGameCurve, onFinishCallback);
    }

    public void MoveToLevelSelectionPosition(Action onFinishCallback) {
        MoveCameraToPosition(levelSelectionPosition.position, toLevelSelectionCurve, onFinishCallback);
    }

    public void MoveToOptionsPosition(Action onFinishCallback) {
        MoveCameraToPosition(optionsPosition.position, toOptionsCurve, onFinishCallback);
    }
    
    public void MoveToCreditsPosition(Action onFinishCallback) {
        MoveCameraToPosition(creditsPosition.position, toCreditsCurve, onFinishCallback);
    }
}
