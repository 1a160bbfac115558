/*
 * Drives the scene camera every LateUpdate from interpolation state that public methods and game
 * events set. Position is eased from fromPosition to toPosition, or retargeted each frame to a
 * followed transform, then offset by shake and clamped to bounds. Rotation is lerped between
 * fromRotation and toRotation about the local z axis, with optional per-frame and finish
 * callbacks. Tweened rotations feed small instant steps into that same rotation state. OnEvent
 * routes GameEventManager events to these methods, and the listener is unregistered in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SceneRenderer : MonoBehaviour, IGameEventListener
{

    [Header("Position Interpolation")]	
					
	[SerializeField] private AnimationCurve positionEase = new AnimationCurve ( new Keyframe(0, 0), new Keyframe(1, 1) );	
	 [SerializeField] private float positionEaseTime = 1;
	/// <summary>
	/// Curve in use for position; MoveCamera replaces it with a caller's curve or the serialized
	/// one.
	/// </summary>
	AnimationCurve positionEaseFunction;
	[Header("Target")]	
	[SerializeField] private Transform followTarget;
	/// <summary>
	/// Position progress from 0 to 1; each MoveCamera call or target jump resets it to 0.
	/// </summary>
	float deltaPositionAnimationCurve = 0;
	Vector3 fromPosition;
	Vector3 toPosition;
	[SerializeField] private float verticalOffset = 1;
						
	/// <summary>
	/// True only while a followTarget is tracked; MoveCamera clears it.
	/// </summary>
	bool isFollowingTarget;
	Vector3 lastTargetPosition;
	[SerializeField] private float followStiffness = 5f;
		
	[Header("--------------------------------------------------------------------------------------------------")]
	[Header("Rotation Interpolation")]	
    [SerializeField] private AnimationCurve rotationEase = new AnimationCurve ( new Keyframe(0, 0), new Keyframe(1, 1) );
	[SerializeField] private float rotationEaseTime = 1;
	AnimationCurve rotationEaseFunction;
	
	public delegate void SceneTangentCameraRotation(Vector2 tangentRotation);
	public event SceneTangentCameraRotation OnSceneTangentCameraRotation;
	
	[Header("--------------------------------------------------------------------------------------------------")]
	[Header("Shake Interpolation")]	
    [SerializeField] private AnimationCurve shakeEase = new AnimationCurve ( new Keyframe(0, 0), new Keyframe(1, 1) );
	/// <summary>
	/// Hertz is the amount of shakes per second.
	/// </summary>		
	[SerializeField] private float shakeHertz = 10;

	/// <summary>
	/// Camera z captured in Start; the reference depth for Zoom, Focus and the bounds widening.
	/// </summary>
	float sceneCameraDepth;
	/// <summary>
	/// Total shake duration in seconds; 0 means no shake is applied.
	/// </summary>
	float shakeTime;
	/// <summary>
	/// Shake progress from 0 to 1; Start sets it to 1 so nothing shakes until Shake resets it.
	/// </summary>
	float deltaShakeTime;
	float shakeStrenght;
	/// <summary>
	/// Time since the last new shake direction, compared against one shake period.
	/// </summary>
	float currentShakeHertzTime;
	Vector3 shakeDirection;
	
	[Header("Camera Bounds")]	
	[SerializeField] private Bounds bounds;
	/// <summary>
	/// Switched by the cinematic ENABLE_BOUNDS and DISABLE_BOUNDS events.
	/// </summary>
	bool considerCameraBounds = true;

	float deltaRotationAnimationCurve = 0;
	Quaternion fromRotation;
	Quaternion toRotation;

	/// <summary>
	/// Callbacks set by RotateCamera(int, ...); cleared after the finish callback fires or when
	/// rotation is reset or changed.
	/// </summary>
	Action onFinishRotation;
	Action<float> onUpdateRotation;

	[Header("--------------------------------------------------------------------------------------------------")]
	[Header("Local References")]	
    [SerializeField]private Camera sceneCamera;
    [SerializeField]private Camera forwardCamera;
    [SerializeField]private ScreenFlash screenFlash;


	Transform sceneCameraTransform;
	Vector3 sceneCameraDefaultPosition;

	Transform forwardCameraTr;
	PotaTween potaTween;
	/// <summary>
	/// Set by CANCEL_WORLD_ROTATION and cleared by START_WORLD_ROTATION; while set, ON_ROTATE_WORLD
	/// is ignored.
	/// </summary>
	bool cancelledRotation;

	Enum[] eventsToRegister = {RotationEvent.ON_ROTATE_WORLD, SceneRenderEvent.FLASH
								, SceneRenderEvent.FOCUS
								, SceneRenderEvent.RESET_FOCUS
								, SceneRenderEvent.RESET_ROTATION_ANIMATION
								, SceneRenderEvent.ROTATE
								, SceneRenderEvent.SHAKE
								, SceneRenderEvent.ZOOM
								, SceneRenderEvent.RESET_ROTATION
								, SceneRenderEvent.RESET_ZOOM
								, SceneRenderEvent.CHANGE_ROTATION
								, SceneRenderEvent.FOLLOW_TARGET
								, RotationEvent.FINISH_WORLD_ROTATION
								, RotationEvent.CANCEL_WORLD_ROTATION
								, RotationEvent.START_WORLD_ROTATION
								, CinematicEvent.DISABLE_BOUNDS
								, CinematicEvent.ENABLE_BOUNDS
								};

	/// <summary>
	/// Sets the color of the scene fog
	/// </summary>
	/// <value>The fog.</value>
	public Color Fog { set { Shader.SetGlobalColor("Fog", value);} get{return Shader.GetGlobalColor("Fog");} }

	void Awake()
	{
		// The default position is cached for Zoom and ResetZoom, which keep its x and y.
		sceneCameraTransform = sceneCamera.GetComponent<Transform>();		
		sceneCameraDefaultPosition = sceneCameraTransform.position; 
		forwardCameraTr = forwardCamera.GetComponent<Transform>();
		Register();
	}

	void Start()
	{
		// In portrait mode this object is turned 90 degrees about z.
		if (GameManager.IS_PORTRAIT_MODE)
			this.transform.rotation = Quaternion.Euler(0, 0, 90);
		else
			this.transform.rotation = Quaternion.Euler(0, 0, 0);
		// Start and end match the current pose, so the first frames hold the camera still.
		fromPosition = sceneCameraTransform.position;
		toPosition = sceneCameraTransform.position;		
		fromRotation = sceneCameraTransform.localRotation;
		toRotation = sceneCameraTransform.localRotation;
		deltaShakeTime = 1;
						
		isFollowingTarget = (followTarget != null);
		
		sceneCameraTransform.position = new Vector3(sceneCameraTransform.position.x,sceneCameraTransform.position.y,sceneCameraTransform.position.z);
		sceneCameraDepth = sceneCameraTransform.position.z;

		positionEaseFunction = positionEase;
		rotationEaseFunction = rotationEase;

		potaTween = PotaTween.Create(gameObject, 0);

		Register();
	}

	/// <summary>
	/// Position steps run in a fixed order: ease or follow, then shake on top, then the bounds
	/// clamp, so the clamp also limits the shake offset.
	/// </summary>
	void LateUpdate()
	{
		Vector3 newSceneCameraPosition = new Vector3();
		newSceneCameraPosition = UpdateCameraPosition(newSceneCameraPosition);
		newSceneCameraPosition = UpdateShake(newSceneCameraPosition);

		if(considerCameraBounds)
			newSceneCameraPosition = UpdateCameraBounds(newSceneCameraPosition);

		sceneCameraTransform.position = newSceneCameraPosition;
				

		Quaternion newSceneCameraRotation = new Quaternion();
		// UpdateCameraRotation writes the camera's local rotation itself.
		newSceneCameraRotation = UpdateCameraRotation(newSceneCameraRotation);

		// Reports the camera's local x and y Euler angles to subscribers every frame.
		if(OnSceneTangentCameraRotation != null)
		{
			var euler = sceneCameraTransform.localEulerAngles;
			OnSceneTangentCameraRotation(new Vector2(euler.x, euler.y));
		}
	}

	Vector3 UpdateCameraPosition(Vector3 newSceneCameraPosition)
	{
		if (isFollowingTarget)
		{
			// A move of over 1 unit since the last frame counts as a jump: the ease restarts from
			// where the camera is now instead of sliding on from an old start.
			if ((followTarget.transform.position - lastTargetPosition).magnitude > 1)
			{
				fromPosition = sceneCameraTransform.position;
				deltaPositionAnimationCurve = 0;
			}

			// Each axis is scaled by the absolute matching component of the target's up vector.
			// With up (0, 1, 0), a target at (3, 5) gives (0, 5), so the camera tracks only y, and
			// the current z is kept.
			toPosition = new Vector3(followTarget.position.x * Mathf.Abs(followTarget.up.x), followTarget.position.y * Mathf.Abs(followTarget.up.y), toPosition.z);
			lastTargetPosition = followTarget.transform.position;
		}


		// Advances by deltaTime over positionEaseTime. Once at 1 while following, the camera sits
		// on the curve's end value each frame, which is toPosition for the default curve.
		deltaPositionAnimationCurve = Mathf.Clamp01(deltaPositionAnimationCurve + Time.deltaTime / positionEaseTime);


		newSceneCameraPosition = Vector3.Lerp(fromPosition, toPosition, positionEaseFunction.Evaluate(deltaPositionAnimationCurve));

		return newSceneCameraPosition;
	}

	Vector3 UpdateShake(Vector3 newSceneCameraPosition)
	{
		if (shakeTime == 0)
			return newSceneCameraPosition;

		// Example: Shake(0.5, 2) makes deltaShakeTime grow by deltaTime/2 per frame, so the shake
		// runs about 2 seconds.
		if (deltaShakeTime < 1)
		{
			deltaShakeTime += Time.deltaTime / shakeTime;

			shakeDirection = GetRandomShakeDirection();

			// The lerp factor is Time.deltaTime, so at 60 fps about 1.7 percent of the eased,
			// scaled offset is added each frame.
			newSceneCameraPosition = Vector3.Lerp
											(
												newSceneCameraPosition,
												newSceneCameraPosition + shakeEase.Evaluate(deltaShakeTime) * shakeDirection * shakeStrenght,
												Time.deltaTime
											);
		}

		return newSceneCameraPosition;
	}

	/// <summary>
	/// World x and y limits for the camera position.
	/// </summary>
	[Serializable]
	private class Bounds
    {
		public float XMin;
		public float XMax;
		public float YMin;
		public float YMax;
    }

	Vector3 UpdateCameraBounds(Vector3 newSceneCameraPosition)
	{
		// This field of view term pushes the limits outward in proportion to the camera's distance
		// from its starting depth; at sceneCameraDepth the offset is zero.
		float angle = (sceneCamera.fieldOfView / 360.0f) * Mathf.PI * Mathf.PI / 2;
		float cameraRotation = (sceneCameraTransform.localEulerAngles.z / 360) * Mathf.PI * 2;

		Bounds newBounds = new Bounds();
		// Each limit is scaled by |cos| + |sin| of the camera's z roll: 1 at 0 or 90 degrees,
		// about 1.414 at 45 degrees, so a bounds.XMin of -10 becomes about -14.1.
		newBounds.XMin = bounds.XMin * Mathf.Abs(Mathf.Cos(cameraRotation)) + bounds.XMin * Mathf.Abs(Mathf.Sin(cameraRotation));
		newBounds.XMax = bounds.XMax * Mathf.Abs(Mathf.Cos(cameraRotation)) + bounds.XMax * Mathf.Abs(Mathf.Sin(cameraRotation));
		newBounds.YMin = bounds.YMin * Mathf.Abs(Mathf.Cos(cameraRotation)) + bounds.YMin * Mathf.Abs(Mathf.Sin(cameraRotation));
		newBounds.YMax = bounds.YMax * Mathf.Abs(Mathf.Cos(cameraRotation)) + bounds.YMax * Mathf.Abs(Mathf.Sin(cameraRotation));


		// Reads the transform's z from before this frame's new position is assigned.
		float currentXMin = newBounds.XMin - angle * (sceneCameraTransform.position.z - sceneCameraDepth);
		if (newSceneCameraPosition.x < currentXMin) 
			newSceneCameraPosition.x = currentXMin;

		float currentXMax = newBounds.XMax + angle * (sceneCameraTransform.position.z - sceneCameraDepth);
		if (newSceneCameraPosition.x > currentXMax) 
			newSceneCameraPosition.x = currentXMax;

		float currentYMin = newBounds.YMin - angle * (sceneCameraTransform.position.z - sceneCameraDepth);
		if (newSceneCameraPosition.y < currentYMin) 
			newSceneCameraPosition.y = currentYMin;
		
		float currentYMax = newBounds.YMax + angle * (sceneCameraTransform.position.z - sceneCameraDepth);
		if (newSceneCameraPosition.y > currentYMax) 
			newSceneCameraPosition.y = currentYMax;

		return newSceneCameraPosition;
	}

	/// <summary>
	/// Snaps to zero rotation with no animation and drops any pending rotation callbacks.
	/// </summary>
	public void ResetCameraRotation()
	{
		sceneCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
		fromRotation = sceneCamera.transform.localRotation;
		toRotation = sceneCamera.transform.localRotation;

		onUpdateRotation = null;
		onFinishRotation = null;
	}

	/// <summary>
	/// Same as ResetCameraRotation, but snaps to the given z angle.
	/// </summary>
	public void ChangeRotation(float rotation)
	{
		sceneCamera.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotation));
		fromRotation = sceneCamera.transform.localRotation;
		toRotation = sceneCamera.transform.localRotation;

		onUpdateRotation = null;
		onFinishRotation = null;
	}

	Quaternion UpdateCameraRotation(Quaternion newSceneCameraRotation)
	{

		// A zero ease time jumps straight to the end of the rotation.
		if (rotationEaseTime != 0)
			deltaRotationAnimationCurve = Mathf.Clamp01(deltaRotationAnimationCurve + Time.deltaTime / rotationEaseTime);
		else
			deltaRotationAnimationCurve = 1;


		newSceneCameraRotation = Quaternion.Lerp(fromRotation, toRotation, rotationEaseFunction.Evaluate(deltaRotationAnimationCurve));
		sceneCameraTransform.localRotation = newSceneCameraRotation;

		// Camera rotation updated event
		if (onUpdateRotation != null)
			onUpdateRotation(newSceneCameraRotation.eulerAngles.z);
		// Camera rotation finish event
		if (onFinishRotation != null)
		{
			// Compares z angles within 0.1 degrees; the callbacks are then cleared so the finish
			// callback fires once.
			if (Mathf.Abs(newSceneCameraRotation.eulerAngles.z - toRotation.eulerAngles.z) < 0.1f)
			{
				onFinishRotation();
				onUpdateRotation = null;
				onFinishRotation = null;
			}
		}

		return newSceneCameraRotation;
	}

	Vector3 GetRandomShakeDirection()
	{
		currentShakeHertzTime += Time.deltaTime;
		// Example: at 10 Hz a new random direction, each component in -1 to 1, is picked every 0.1
		// s. Subtracting the period rather than zeroing it keeps the leftover time.
		if (currentShakeHertzTime > 1 / shakeHertz)
		{
			currentShakeHertzTime -= 1 / shakeHertz;
			return new Vector3
							(
								UnityEngine.Random.value * 2 - 1,
								UnityEngine.Random.value * 2 - 1,
								UnityEngine.Random.value * 2 - 1
							);
		}
		return shakeDirection;
	}

	/// <summary>
	/// Rotate the camera.
	/// </summary>
	/// <see cref="RotateCamera(float, float, AnimationCurve)"/>	
	/// <param name="direction">Rotation direction. Positive values rotate by <paramref name="degrees"/>, 
	/// negative values rotate by minus <paramref name="degrees"/>.</param>		
	public void RotateCamera(int direction, Action onFinishRotation, Action<float> onUpdateRotation, float degrees = 90)
	{
		// Direction is reduced to -1, 0 or 1, so -5 with 90 degrees gives -90, and 0 gives no
		// turn.
		if (direction < 0)
			direction = -1;
		else if (direction > 0)
			direction = 1;

		this.onFinishRotation = onFinishRotation;
		this.onUpdateRotation = onUpdateRotation;				

		// Uses duration 0, so the turn is applied in full on the next LateUpdate.
		RotateCamera(degrees * direction);
	}

	/// <summary>
	/// Rotate the camera.
	/// </summary>				
	/// <param name="angleInDegrees">Rotation value.</param>		
	public void RotateCamera(float angleInDegrees, float duration = 0, AnimationCurve ease = null)
	{				
		fromRotation = sceneCameraTransform.localRotation;
		deltaRotationAnimationCurve = 0;

		// Replaces the serialized rotationEaseTime for all later updates.
		rotationEaseTime = duration;
		if (ease != null)
			rotationEaseFunction = ease;
		else
			rotationEaseFunction = rotationEase;
		// The target keeps only a z rotation, measured from the current z; x and y of the local
		// rotation end at zero.
		toRotation = Quaternion.Euler(0, 0, fromRotation.eulerAngles.z + angleInDegrees);
	}

	public void FinishCameraWorldRotation(Direction direction, float scale)
	{
		float angle = 90 * scale;
		var myRotation = sceneCameraTransform.localEulerAngles.z;

		// Example with scale 1: at z = 30, RIGHT turns +60 to land on 90, and any other direction
		// turns -30 back to 0.
		float remainder = myRotation % angle;
		if (direction == Direction.RIGHT)
		{
			RotateWithTween(angle - remainder, TetragonConstants.Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, Ease.Equation.CircOut);
		}
		else
		{
			RotateWithTween(-remainder, TetragonConstants.Constants.WORLD_ROTATION_FINISH_ANIMATION_DURATION, Ease.Equation.CircOut);
		}
	}

	public void CancelCameraWorldRotation(Direction direction, float scale)
	{
		float angle = 90 * scale;
		float unevenRotation = sceneCameraTransform.localEulerAngles.z;
		float remainder = 0;
		// With scale 0 the modulo is skipped and the remainder stays 0.
		if (angle != 0)
		{
			remainder = unevenRotation % angle;
		}

		// The opposite of FinishCameraWorldRotation: at z = 30 with scale 1, RIGHT returns to 0
		// and LEFT goes on to 90. Other directions do nothing.
		if (direction == Direction.RIGHT)
		{
			RotateWithTween(-remainder, TetragonConstants.Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, Ease.Equation.BounceOut);
		}
		else if (direction == Direction.LEFT)
		{
			RotateWithTween(angle - remainder, TetragonConstants.Constants.WORLD_ROTATION_CANCEL_ANIMATION_DURATION, Ease.Equation.BounceOut);
		}
	}

	/// <summary>
	/// Move the camera.
	/// </summary>
	/// <param name="ignoreDepth">If set to <c>true</c> ignore depth position.</param>
	public void MoveCamera(Vector3 position, bool ignoreDepth)
	{
		if (ignoreDepth)
			MoveCamera(new Vector3(position.x, position.y, this.sceneCameraTransform.position.z));	// keeps the current camera depth
		else
			MoveCamera(position);	
	}


	/// <summary>
	/// Move the camera.
	/// </summary>
	/// <param name="position">New camera position.</param>
	/// <param name="duration">Time in seconds of the interpolation movement.</param>
	/// <param name="ease">Interpolation ease function.</param>
	public void MoveCamera(Vector3 position, float duration = 1, AnimationCurve ease = null)
	{
		// Starts from the camera's current position, which already includes shake and bounds.
		fromPosition = sceneCameraTransform.position;
		deltaPositionAnimationCurve = 0;
		// Any call stops target following until MoveCameraToTarget is called.
		isFollowingTarget = false;
		toPosition = new Vector3(position.x, position.y, position.z);

		// Also becomes the ease time used later while following a target.
		positionEaseTime = duration;
		if (ease != null)
			positionEaseFunction = ease;
		else
			positionEaseFunction = positionEase;
	}

	public void MoveCameraToTarget()
	{
		// Needs followTarget to be set, since UpdateCameraPosition reads it every frame while
		// following.
		isFollowingTarget = true;
	}
	
	public void MoveCameraToTarget(Transform target)
	{
		followTarget = target;
		// Seeding the last position keeps the first frame from counting as a jump.
		lastTargetPosition = target.position;
		MoveCameraToTarget();
	}

	public void Zoom(float magnification, float duration = 1, AnimationCurve ease = null)
	{
		// Example: a start depth of -10 and magnification 2 give z = -5, at the default x and y.
		Vector3 zoom = new Vector3(sceneCameraDefaultPosition.x, sceneCameraDefaultPosition.y, sceneCameraDepth / magnification);
		MoveCamera(zoom, duration, ease);
	}

	public void ResetZoom()
	{
		Vector3 zoom = new Vector3(sceneCameraDefaultPosition.x, sceneCameraDefaultPosition.y, sceneCameraDepth);
		// Uses MoveCamera's defaults: 1 second and the serialized position curve.
		MoveCamera(zoom);
	}

	public void Focus(float magnification, Vector3 position, float duration = 1, AnimationCurve ease = null)
	{
		Vector3 focus = new Vector3(position.x, position.y, sceneCameraDepth / magnification);
		MoveCamera(focus, duration, ease);
	}

	public void Flash()
	{
		screenFlash.Flash();
	}

	public void Shake(float strength, float time)
	{
		// Restarts the shake from its beginning, replacing any shake in progress.
		shakeTime = time;
		deltaShakeTime = 0f;
		shakeStrenght = strength;
	}

	public void TiltCamera(Vector2 tilt)
	{
	}

	void OnDestroy ()
	{
		Unregister();
	}

	#region Events
	public void Register ()
    {
		    	
		GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

	public void Unregister ()
    {
		GameEventManager.Unregister(eventsToRegister, this);
    }
	
	public bool IsListening ()
    {
		return gameObject.activeInHierarchy;
    }

	public void OnEvent (Enum gameEvent, object infoObject = null)
    {
		if(gameEvent.IsEquals(RotationEvent.ON_ROTATE_WORLD))
		{
			if (cancelledRotation)
			{
				return;
			}
			// The payload must be a boxed float of degrees; the turn is applied at once.
			RotateCamera((float)infoObject);
		}
		else if(gameEvent.IsEquals(SceneRenderEvent.FLASH))
			Flash();					
		else if(gameEvent.IsEquals(SceneRenderEvent.RESET_FOCUS))
		{
			// Moves the camera back to its default position and ends target following: ResetZoom
			// goes through MoveCamera, which turns following off until the next FOLLOW_TARGET.
			MoveCameraToTarget();
			ResetZoom();
		}		
		else if(gameEvent.IsEquals(SceneRenderEvent.FOCUS))
		{
			SceneFocusEventData focusData = (SceneFocusEventData) infoObject;
			Focus (focusData.magnification, focusData.position, focusData.duration, focusData.ease);
		}	
		else if(gameEvent.IsEquals(SceneRenderEvent.RESET_ROTATION_ANIMATION))
		{	
			ResetCameraRotationWithAnimation((float)infoObject);	
		}	
		else if (gameEvent.IsEquals(SceneRenderEvent.CHANGE_ROTATION))
		{
			ChangeRotation((float)infoObject);
		}
		else if(gameEvent.IsEquals(SceneRenderEvent.RESET_ROTATION))
		{			
			ResetCameraRotation();			
		}	
		else if(gameEvent.IsEquals(CinematicEvent.ENABLE_BOUNDS))
		{			
			considerCameraBounds = true;
		}	
		else if(gameEvent.IsEquals(CinematicEvent.DISABLE_BOUNDS))
		{			
			considerCameraBounds = false;
		}	
		else if(gameEvent.IsEquals(SceneRenderEvent.RESET_ZOOM))
			ResetZoom();					
		else if(gameEvent.IsEquals(SceneRenderEvent.ROTATE))
		{
			SceneRotationEventData rotationData = (SceneRotationEventData) infoObject;
			RotateCamera (rotationData.degrees, rotationData.duration, rotationData.ease);	
		}
		
		else if(gameEvent.IsEquals(SceneRenderEvent.SHAKE))
		{
			SceneShakeEventData shakeData = (SceneShakeEventData) infoObject;
			Shake (shakeData.strength, shakeData.time);	
		}
             
		else if (gameEvent.IsEquals(SceneRenderEvent.FOLLOW_TARGET))
		{
			MoveCameraToTarget((Transform)infoObject);
		}
		else if(gameEvent.IsEquals(SceneRenderEvent.ZOOM))
		{
			SceneFocusEventData focusData = (SceneFocusEventData) infoObject;
			Zoom(focusData.magnification, focusData.duration, focusData.ease);
		}		
		else if (gameEvent.IsEquals(RotationEvent.FINISH_WORLD_ROTATION))
		{
			// The payload is an object array holding a Direction and a boxed int scale; unboxing
			// any other numeric type to int throws.
			var info = (object[])infoObject;
			FinishCameraWorldRotation((Direction)info[0], (int)info[1]);
		}
		else if (gameEvent.IsEquals(RotationEvent.CANCEL_WORLD_ROTATION))
		{
			// Set before handling, so rotation events that follow are ignored until
			// START_WORLD_ROTATION.
			cancelledRotation = true;
			var info = (object[])infoObject;
			CancelCameraWorldRotation((Direction)info[0], (int)info[1]);
		}
		else if (gameEvent.IsEquals(RotationEvent.START_WORLD_ROTATION))
		{
			cancelledRotation = false;
		}


	}
	#endregion

	void ResetCameraRotationWithAnimation(float duration)
	{
		// Turns by minus the current z to reach 0; from z = 270 that is -270 rather than +90.
		RotateWithTween(-sceneCameraTransform.localEulerAngles.z, duration, Ease.Equation.Linear);
	}

	public void RotateWithTween(float angleInDegrees, float duration, Ease.Equation ease)
	{
		float lastValue = 0;
		// Clears and rebuilds the one PotaTween created in Start on each call.
		potaTween.Clear();
		potaTween.SetFloat(0, 1);
		potaTween.SetDuration(duration);
		potaTween.SetEaseEquation(ease);
		// Each update rotates by the angle times the tween's progress since the last update. For
		// 60 degrees with values 0.25, 0.6 and 1, the steps are 15, 21 and 24, which sum to 60.
		potaTween.UpdateCallback(() =>
		{
			var currentValue = potaTween.Float.Value;
			var deltaValue = currentValue - lastValue;
			RotateCamera(angleInDegrees * deltaValue);
			lastValue = potaTween.Float.Value;
		});
		potaTween.Play();
	}

	public void SetSceneCameraBackgroundColor(Color color)
	{
		sceneCamera.backgroundColor = color;
	}
}
