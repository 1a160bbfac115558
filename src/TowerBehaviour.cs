/*
 * Drives a sliding tower along its local up axis and keeps its tile sprites, colliders and back
 * tiles in step with which tiles are solid. Moves run either as PotaTween tweens or as an
 * accelerating step applied each frame in Update. Every move target goes through GetNextPosition,
 * which raycasts ahead from the edges of the enabled box colliders, stops short of any blocking
 * collider and, outside edit mode, clamps to initialPosition plus the min/max deltas. The bool
 * array CollidersSignature holds one flag per tile; it is read from and written to the sprite
 * objects and drives the colliders, edge sprites and back tiles. potaTween is created in
 * ManualStart, so every tween method depends on that call having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TowerBehaviour : ManualActivatableMonoBehaviour
{
	[Header ("Editor Field")]
	public bool editModeEnabled;

	[Header ("Surface Type")]
	[SerializeField]
	private SurfaceType surfaceType;

	[Header ("Tower Creation Fields")]
	[SerializeField]
	private GameObject spriteObject;

	[SerializeField]
	private GameObject spriteGlowObject;

	[SerializeField]
	private GameObject spriteSteamObject;

	[SerializeField]
	private GameObject spriteMirrorObject;

	[SerializeField]
	private List<GameObject> spritesList;

	[SerializeField]
	private List<GameObject> spritesGlowList;

	[SerializeField]
	private List<GameObject> spritesSteamList;
	
	[SerializeField]
	private List<GameObject> spritesMirrorList;

	[Header ("Movement Related Fields")]
	[SerializeField]
	private bool inverseMovement;

	[SerializeField]
	private float maxMovementDelta;

	[SerializeField]
	private float minMovementDelta;

	[SerializeField]
	private Transform[] collisionPivot;

	[SerializeField]
	private Vector2 initialPosition;

	[SerializeField]
	private string themeName;

	[Header ("Observation Mode")]
	[SerializeField]
	private GameObject triggerTowerFeedbackObject;

	[Header ("Remote Animated Objects")]
	[SerializeField]
	private TweenRemoteAnimatedObject[] remoteAnimatedObjects;

	[SerializeField]
	private Dictionary<string, Func<SpriteRenderer, SpriteRenderer>> ProcessSpriteSteamGlow = new Dictionary<string, Func<SpriteRenderer, SpriteRenderer>>
	{
		{"XXXTower_Theme_Timer_", (SpriteRenderer spriteRenderer) => {spriteRenderer.sortingOrder = 20; return spriteRenderer;}}
	};

	[SerializeField]
	private int towerSize;

	/// <summary>
	/// Theme sprites stored by RedefineTheme and read later by UpdateEdgeTileSprites (edge shapes)
	/// and CreateTowerBackObject (back tiles).
	/// </summary>
	private Sprite towerMiddleTop;

	private List<Sprite> towerSingleTop = new List<Sprite>();

	private List<Sprite> towerBack = new List<Sprite>();

	private List<Sprite> towerTopSprites = new List<Sprite>();

	private List<Sprite> towerBodySprites = new List<Sprite>();

	private List<Sprite> towerSingleTopGlow = new List<Sprite>();

	private List<Sprite> towerTopGlowSprites = new List<Sprite>();

	private List<Sprite> towerBodyGlowSprites = new List<Sprite>();

	private List<Sprite> towerSingleTopSteam = new List<Sprite>();

	private List<Sprite> towerTopSteamSprites = new List<Sprite>();

	private List<Sprite> towerBodySteamSprites = new List<Sprite>();

	private List<Sprite> towerTopMirrorSprites = new List<Sprite>();

	private List<Sprite> towerBodyMirrorSprites = new List<Sprite>();

	private Color glowColor;

	private Color steamColor;

	[SerializeField]
	private GameObject[] towerBackTile;

	private TowerGlow mainTowerGlow;
	
	/// <summary>
	/// Collected in ManualAwake. OnSteamStart and OnSteamFinish iterate it, so they need
	/// ManualAwake to have run.
	/// </summary>
	private List<TowerSteam> towerSteam;

	/// <summary>
	/// Reset by UpdateBackSprites and increased once per back tile created, so successive back
	/// tiles cycle through the towerBack sprites.
	/// </summary>
	private int totalBackTiles = 0;

	/// <summary>
	/// State for the physics-style move: seconds since the move started, speed, and signed
	/// acceleration. AnimateWithPhysicsToPosition sets them and AnimateWithPhysics advances them
	/// each frame.
	/// </summary>
	private float currentSpeed = 0f;

	private float animationTime = 0f;

	private bool movingWithPhysics = false;

	private float currentAcceleration = 0f;

	/// <summary>
	/// Invoked once when a physics move comes to rest. It is not invoked when the move ends through
	/// a player kill or StopAnimatingWithPhysics.
	/// </summary>
	private Action animationCallback;

	private ObservableObject observableObject;

	private bool towerGlowState = false;

	public Vector2 MaxPosition
	{ 
		get
		{
			// For example, initialPosition (2,0), up (0,1) and maxMovementDelta 3 give (2,3).
			return initialPosition + (Vector2)transform.up * maxMovementDelta;
		}
	}

	public int MovementSize
    { 
		get
        {
			// Truncated toward zero. For example, max 2.5 and min -1 give 3.
			return (int)(maxMovementDelta - minMovementDelta);
        }
    }

	public int TowerSize
    { 
		get
        {
			// Derived lazily, so a stored zero stands for "not set".
			if (towerSize == 0 && spritesList.Count > 0)
            {
				towerSize = spritesList.Count;
            }
			return towerSize;
        }
		set
        {
			towerSize = value;
        }
    }

	public bool MovingWithPhysics
	{
		get
		{
			return movingWithPhysics;
		}
	}

	public bool TowerGlowState
    { 
		get
        {
			return towerGlowState;
        }
		set
        {
			towerGlowState = value;
        }
    }

	/// <summary>
	/// One flag per tile. True means the tile is solid and shown.
	/// </summary>
	private bool[] collidersSignature;
	public bool[] CollidersSignature
	{
		get
		{
			// Lazily built from the activeSelf of the main sprite objects.
			if (collidersSignature == null)
			{
				UpdateCollidersSignature();
			}
			return collidersSignature;
		}
		set
		{
			collidersSignature = value;
		}
	}

	public string Theme
	{
		get
		{
			return themeName;
		}
		set
		{
			themeName = value;
		}
	}

	public Vector2 InitialPosition
	{
		get
		{
			return initialPosition;
		}
		set
		{
			initialPosition = value;
		}
	}

	public float MaxMovementDelta
	{
		get
		{
			return maxMovementDelta;
		}
		set
		{
			maxMovementDelta = value;
		}
	}


	public float MinMovementDelta
	{
		get
		{
			return minMovementDelta;
		}
		set
		{
			minMovementDelta = value;
		}
	}

	/// <summary>
	/// Skin distance. Ray origins are pulled back by it and hit distances are shortened by it, so
	/// the tower stops just before contact instead of overlapping.
	/// </summary>
	private float raycastMinDistance = 0.001f;

	/// <summary>
	/// Shared tween. SetSnapPotaTween configures it for grid snapping, while PlayAnimateTween and
	/// StopTweenAnimation clear that configuration.
	/// </summary>
	private PotaTween potaTween;

	private PotaTween moveTween;

	private bool inputEnabled = true;

	public bool InputEnabled
	{
		set
		{
			inputEnabled = value;
		}

		get
		{
			return inputEnabled;
		}
	}

	public override void ManualStart()
	{
		// Created on this object, then preset for snapping so that SnapToGrid can play it right
		// away.
		potaTween = PotaTween.Create (this.gameObject, 0);
		SetSnapPotaTween();
	}

	public override void ManualAwake()
	{
		// A tower with no movement range takes no input.
		if (maxMovementDelta == 0f && minMovementDelta == 0f)
		{
			InputEnabled = false;
		}

		observableObject = GetComponent<ObservableObject>();

		InitializeTowerGlow();
		towerSteam = GetComponentsInChildren<TowerSteam>().ToList();
	}

	private void InitializeTowerGlow()
    {
		// The first TowerGlow found becomes the main one and receives the whole array, so
		// selection calls on it reach every glow.
		TowerGlow[] towerGlows = GetComponentsInChildren<TowerGlow>();
		if (towerGlows != null && towerGlows.Length > 0)
		{
			mainTowerGlow = towerGlows[0];
			mainTowerGlow.InitializePotaTween(towerGlows);
		}
	}

	public void OnSelection()
    {
		if (mainTowerGlow)
        {
			mainTowerGlow.OnSelectTower();
        }
		towerGlowState = true;
	}

	public void OnDeselection()
    {
		if (mainTowerGlow)
        {
			mainTowerGlow.OnDeselectTower();
        }
		towerGlowState = false;
    }

	public void OnSteamStart()
    {
		towerSteam.ForEach((steam) => 
		{
			steam.OnWarmUp();
		});
	}

	public void OnSteamFinish()
    {
		towerSteam.ForEach((steam) => 
		{
			steam.OnCoolDown();
		});
	}

	private void AnimateWithPhysics()
	{
		// Each frame: t grows, speed = a·t, and the step added to the current position is a·t² on
		// both components. GetNextPosition then keeps only the up-axis part. For example, a = 8 at
		// t = 0.5 gives speed 4 and step (2,2).
		animationTime += Time.deltaTime;
		currentSpeed = currentAcceleration * animationTime;
		Vector2 physicsStepDelta = Vector2.one * currentSpeed * animationTime;

		// Checks for the player along an eighth of the step. On a hit, the kill event fires and
		// physics mode ends, but this frame's move still happens below.
		if (CheckForPlayerCollision(physicsStepDelta * 0.125f))
		{
			GameEventManager.Instance.DispatchEvent(GameEvent.KILL_PLAYER, this);
			movingWithPhysics = false;
		}

		Vector2 nextPosition = GetNextPosition(physicsStepDelta);
		// The tower moves only if the step yields more than the skin distance. Once it is blocked
		// or clamped and more than 0.5 s have passed, the callback runs, the finished event is
		// sent and the state resets. Before 0.5 s, a blocked tower simply keeps trying.
		if (Vector2.Distance(nextPosition, transform.position) > raycastMinDistance)
		{
			transform.position = nextPosition;
		}
		else if (animationTime > 0.5f)
		{
			if (animationCallback != null)
			{
				animationCallback();
			}
			GameEventManager.Instance.DispatchEvent(TowerEvent.PHYSICS_ANIMATION_FINISHED, null);
			animationTime = 0f;
			currentSpeed = 0f;
			movingWithPhysics = false;
		}
	}

	private void Update()
	{
		// Only physics moves are advanced here, because tweens run through potaTween.
		if (movingWithPhysics)
		{
			AnimateWithPhysics();
		}
	}

	public void MoveToMaxPosition()
	{
		float delta = 0f;

		// The axis is chosen by which up component rounds to magnitude 1. The delta is measured
		// from local position, and its size is converted to half-unit tiles. For example, max 3
		// and local y 1 give delta 2, which is 4 tiles, which AnimateToPosition turns into 2 units
		// up.
		if (Mathf.RoundToInt(Mathf.Abs(transform.up.x)) == 1)
		{
			delta = maxMovementDelta - transform.localPosition.x;
		}
		else if (Mathf.RoundToInt(Mathf.Abs(transform.up.y)) == 1)
		{
			delta = maxMovementDelta  - transform.localPosition.y;
		}

		AnimateToPosition((int)(Mathf.Abs(delta) * 2), true);
	}

	public void MoveToMaxPositionWithPhysics(float acceleration, Action finishCallback = null)
	{
		AnimateWithPhysicsToPosition(true, acceleration, finishCallback);
	}

	public void MoveToInitialPosition()
	{
		// The axis is selected only when an up component equals exactly 1. Otherwise delta stays 0
		// and a zero-tile move is requested. The move goes up when the local coordinate is
		// negative, heading back toward zero.
		float delta = 0f;
		if (transform.up.x == 1)
		{
			delta = transform.localPosition.x;
		}
		else if (transform.up.y == 1)
		{
			delta = transform.localPosition.y;
		}

		AnimateToPosition((int)(Mathf.Abs(delta) * 2), delta < 0f);
	}

	public void MoveToMinPositionWithPhysics(float acceleration, Action finishCallback = null)
	{
		AnimateWithPhysicsToPosition(false, acceleration, finishCallback);
	}

	public void MoveToMinPosition()
	{
		float delta = 0f;

		// This move always goes down. For example, min -1 and local y 1 give delta -2, which is 4
		// tiles, or 2 units down.
		if (Mathf.RoundToInt(Mathf.Abs(transform.up.x)) == 1)
		{
			delta = minMovementDelta - transform.localPosition.x;
		}
		else if (Mathf.RoundToInt(Mathf.Abs(transform.up.y)) == 1)
		{
			delta = minMovementDelta - transform.localPosition.y;
		}
		
		AnimateToPosition((int)(Mathf.Abs(delta) * 2), false);
	}

	private bool CanMoveToPosition(float finalPosition)
    {
		// Probes GetNextPosition with half of the delta along up. It returns true when the result
		// differs from the local position by more than 0.01 on either axis, so blocking or
		// clamping that leaves the tower in place returns false.
		float delta = 0f;

		if (Mathf.RoundToInt(Mathf.Abs(transform.up.x)) == 1)
		{
			delta = finalPosition - transform.localPosition.x;
		}
		else if (Mathf.RoundToInt(Mathf.Abs(transform.up.y)) == 1)
		{
			delta = finalPosition - transform.localPosition.y;
		}

		Vector2 nextPosition = GetNextPosition(transform.up * delta * 0.5f);
		return Mathf.Abs(nextPosition.x - transform.localPosition.x) > 0.01f ||
			Mathf.Abs(nextPosition.y - transform.localPosition.y) > 0.01f;
	}

	public bool CanMoveToMinPosition()
    {
		return CanMoveToPosition(minMovementDelta);
    }


	public bool CanMoveToMaxPosition()
    {
		return CanMoveToPosition(maxMovementDelta);
    }

	public void MoveToPosition(Vector2 positionDelta)
    {
		// Moves at once without a tween, but still subject to collision stops and clamping.
		transform.position = GetNextPosition(positionDelta);
    }

	public void StopAnimationToPosition()
    {
		// Stops the main tween and every remote animated object, so linked visuals halt together.
		potaTween.Stop();
		
		for (int i = 0; i < remoteAnimatedObjects.Length; i++)
		{
			remoteAnimatedObjects[i].StopAnimation();
		}
    }


	private void AnimateWithPhysicsToPosition(bool goingUp, float acceleration, Action finishCallback = null)
	{
		// Only sets up state, and Update performs the motion. A call replaces any earlier
		// callback, and the sign of acceleration sets the direction.
		int direction = goingUp ? 1 : -1; 
		animationTime = 0f;
		currentSpeed = 0f;
		currentAcceleration = acceleration * direction;
		movingWithPhysics = true;
		animationCallback = finishCallback;
	}

	public void StopAnimatingWithPhysics()
	{
		// Ends physics mode without running the callback or sending the finished event.
		movingWithPhysics = false;
		currentSpeed = 0f;
		animationTime = 0f;
	}

	private void AnimateToPosition(int distanceInTiles, bool goingUp, Ease.Equation equation = Ease.Equation.Linear, float duration = 1f, Action finishCallback = null)
	{
		// A tile is half a unit. For example, 4 tiles going down request a delta of -2 along up,
		// which GetNextPosition then blocks or clamps before the tween starts.
		int direction = goingUp ? 1 : -1;

		Vector2 next = GetNextPosition(direction * (Vector2)transform.up * distanceInTiles * 0.5f);
		PlayAnimateTween(next, duration, equation, finishCallback);
	}

	public bool AnimateToPosition(Vector2 positionDelta, float duration, float direction, Action finishCallback, Action updateCallback = null)
    {
		// Remote animated objects get the same duration and InOutCubic easing, plus the caller's
		// direction. The method returns true even when the resolved target equals the current
		// position.
		float mirrorTowerCompensationFactor = inverseMovement ? -1 : 1;

		Vector2 nextPosition = GetNextPosition(positionDelta * mirrorTowerCompensationFactor);

		PlayAnimateTween(nextPosition, duration, Ease.Equation.InOutCubic, finishCallback, updateCallback);
		for (int i = 0; i < remoteAnimatedObjects.Length; i++)
		{
			remoteAnimatedObjects[i].SetAnimationParameters(duration, Ease.Equation.InOutCubic, 1f);
			remoteAnimatedObjects[i].PlayAnimation();
			remoteAnimatedObjects[i].SetAnimationDirection(direction);
		}
		return true;
	}

	public bool IsMoving()
    {
		// Reports only the tween. Physics moves are tracked by MovingWithPhysics.
		return potaTween.IsPlaying;
    } 

	private void PlayContinuousAnimateTween(Vector2 targetPosition, float duration, Action finishCallback = null, Action updateCallback = null, AnimationCurve curve = null)
	{
		potaTween.Stop();
	}

	private void PlayAnimateTween(Vector2 targetPosition, float duration, Ease.Equation equation = Ease.Equation.Linear, Action finishCallback = null, Action updateCallback = null, AnimationCurve curve = null)
	{
		// Stopping and clearing first drops the previous settings and finish callbacks, including
		// the snap callback from SetSnapPotaTween. The snap configuration stays gone until
		// GetSnapTargetPosition reapplies it. A curve, when given, takes the place of the ease
		// equation.
		potaTween.Stop();
		potaTween.Clear();
		potaTween.SetPosition(transform.position, targetPosition, false, false);
		potaTween.SetDuration(duration);
		if (curve != null)
		{
			potaTween.SetCurve(curve);
		}
		else
		{
			potaTween.SetEaseEquation(equation);
		}
		if (finishCallback != null)
		{
			potaTween.AddFinishCallback((GameObject obj) =>
			{
				finishCallback();
			});
		}
		if (updateCallback != null)
		{
			potaTween.UpdateCallback(updateCallback);
		}
		potaTween.Play();
	}

	public void UpdateAnimationDuration(float newDuration)
    {
		// Changes the duration of the main tween and reapplies it to remote objects with
		// InOutCubic easing.
		potaTween.SetDuration(newDuration);
		for (int i = 0; i < remoteAnimatedObjects.Length; i++)
		{
			remoteAnimatedObjects[i].SetAnimationParameters(newDuration, Ease.Equation.InOutCubic, 1f);
		}
	}

	public PotaTween GetPotaTween()
	{
		return potaTween;
	}

	/// <summary>
	/// Returns the next position after applying the delta
	/// </summary>
	public Vector2 GetNextPosition(Vector2 positionDelta, bool considerPlayer = true)
	{
		// Passing considerPlayer false uses a mask without the player, so the player does not
		// block the tower.
		int layerMask = TetragonConstants.Layers.GetTowerMask();

		if (!considerPlayer)
		{
			layerMask = TetragonConstants.Layers.GetTowerMaskWithoutPlayer();
		}

		// Squaring the up and right vectors gives axis selectors regardless of sign. For example,
		// up (0,-1) becomes (0,1). positionMask below is the delta projected onto the movement
		// axis.
		Vector2 transformUpMask = Vector2.Scale(transform.up, transform.up);
		transformUpMask.x = TetragonConstants.Constants.IsZero(transformUpMask.x);
		transformUpMask.y = TetragonConstants.Constants.IsZero(transformUpMask.y);

		Vector2 transformRightMask = Vector2.Scale(transform.right, transform.right);
		transformRightMask.x = TetragonConstants.Constants.IsZero(transformRightMask.x);
		transformRightMask.y = TetragonConstants.Constants.IsZero(transformRightMask.y);
		transformRightMask.Normalize();

		Vector2 positionMask = Vector2.Scale(transformUpMask, positionDelta);
		positionMask.x = TetragonConstants.Constants.IsZero(positionMask.x);
		positionMask.y = TetragonConstants.Constants.IsZero(positionMask.y);

		//Target position
		Vector2 targetPosition = new Vector2();

		//Tower Extreme points
		float min = minMovementDelta;
        float max = maxMovementDelta;

        //Check if Player is in the way
        Vector2 delta = positionMask;

		// Unity's Mathf.Sign returns 1 for zero. Up (0,1) gives mirrorMultiply 1 and up (0,-1)
		// gives -1. directionMultiply is the sign of the move, so positionMask (0,-2) gives -1.
		float mirrorMultiply = Mathf.Sign(Mathf.Round(transform.up.x)) * Mathf.Sign(Mathf.Round(transform.up.y));
		float directionMultiply = Mathf.Sign(positionMask.x) * Mathf.Sign(positionMask.y);

		List<Vector2> raycastPoints = new List<Vector2>();

		// Every enabled BoxCollider2D on this object and its children contributes ray origins, so
		// each solid segment is checked.
		BoxCollider2D[] collidersComponents = GetComponentsInChildren<BoxCollider2D>();

		//Env tile
		for (int colliderIndex = 0; colliderIndex < collidersComponents.Length; colliderIndex++)
        {
			if (!collidersComponents[colliderIndex].enabled)
            {
				continue;
            }

			// The longer side is taken as the length along up. A child collider's local y is added
			// to its offset.
			float collidersSize = collidersComponents[colliderIndex].size.x > collidersComponents[colliderIndex].size.y ? collidersComponents[colliderIndex].size.x : collidersComponents[colliderIndex].size.y;
			float collidersOffset = collidersComponents[colliderIndex].offset.y + (collidersComponents[colliderIndex].gameObject != gameObject ? collidersComponents[colliderIndex].transform.localPosition.y : 0);

			// Leading edge: offset ± half the length toward the move, minus the skin. For example,
			// up (0,1), position (0,0), size (1,3), offset (0,-1) and move (0,2) give (0,0.499).
			Vector2 sizeOffsetMask = (collidersOffset + (directionMultiply) * mirrorMultiply * (collidersSize / 2)) * transformUpMask * mirrorMultiply + (Vector2)transform.position - directionMultiply * transformUpMask * raycastMinDistance;

			// Two origins sit just inside the tile's side edges along the right axis, at ±(0.5 −
			// skin).
			raycastPoints.Add(sizeOffsetMask + transformRightMask * (0.5f - raycastMinDistance));
			raycastPoints.Add(sizeOffsetMask - transformRightMask * (0.5f - raycastMinDistance));
		}

        for (int i = 0; i < raycastPoints.Count; i++)
        {
			// Each ray covers the full requested distance. Hits on this object or its direct
			// children are ignored, and the nearest other hit shortens delta to hit distance minus
			// skin. For example, a hit at 1.2 leaves a delta of (0,1.199).
			RaycastHit2D[] hits = Physics2D.RaycastAll(raycastPoints[i], positionMask, positionMask.magnitude, layerMask);
			for (int j = 0; j < hits.Length; j++)
            {
                if (hits[j].collider.gameObject != gameObject && hits[j].collider.transform.parent != transform && positionMask.magnitude > hits[j].distance - raycastMinDistance)
                {
                    Vector2 proposalDelta = transformUpMask * (hits[j].distance - raycastMinDistance) * directionMultiply;
                    if (proposalDelta.sqrMagnitude < delta.sqrMagnitude)
                    {
                        delta = proposalDelta;
                    }
                }
            }
        }

		targetPosition = (Vector2)transform.position + delta;
		Vector2 updatedPosition = targetPosition;

        // Outside edit mode, each coordinate is clamped to initialPosition plus the min/max range
        // along up. The range is ordered per axis, so a negative up direction still yields a valid
        // interval.
        if (!editModeEnabled)
		{
			Vector2 maxPosition = transform.up * max;
			Vector2 minPosition = transform.up * min;
			float minX = Mathf.Min(maxPosition.x, minPosition.x);
			float maxX = Mathf.Max(maxPosition.x, minPosition.x);
			float minY = Mathf.Min(maxPosition.y, minPosition.y);
			float maxY = Mathf.Max(maxPosition.y, minPosition.y);

			//Restricts movement to max extremes
			updatedPosition = new
					Vector2(Mathf.Clamp(targetPosition.x, initialPosition.x + minX, initialPosition.x + maxX),
					Mathf.Clamp(targetPosition.y, initialPosition.y + minY, initialPosition.y + maxY));
		}

		return updatedPosition;
	}

	public RaycastHit2D[] GetCollisions(Vector2 positionDelta)
	{
		// Uses the same edge origins as GetNextPosition but returns every hit, including this
		// tower's own colliders. It always uses the mask that includes the player and draws cyan
		// debug rays for one second.
		Vector2 transformUpMask = Vector2.Scale(transform.up, transform.up);
		transformUpMask.x = TetragonConstants.Constants.IsZero(transformUpMask.x);
		transformUpMask.y = TetragonConstants.Constants.IsZero(transformUpMask.y);

		Vector2 transformRightMask = Vector2.Scale(transform.right, transform.right);
		transformRightMask.x = TetragonConstants.Constants.IsZero(transformRightMask.x);
		transformRightMask.y = TetragonConstants.Constants.IsZero(transformRightMask.y);
		transformRightMask.Normalize();

		Vector2 positionMask = Vector2.Scale(transformUpMask, positionDelta);
		positionMask.x = TetragonConstants.Constants.IsZero(positionMask.x);
		positionMask.y = TetragonConstants.Constants.IsZero(positionMask.y);

		float mirrorMultiply = Mathf.Sign(Mathf.Round(transform.up.x)) * Mathf.Sign(Mathf.Round(transform.up.y));
		float directionMultiply = Mathf.Sign(positionMask.x) * Mathf.Sign(positionMask.y);

		List<Vector2> raycastPoints = new List<Vector2> { };

		BoxCollider2D[] collidersComponents = GetComponentsInChildren<BoxCollider2D>();

		//Env tile
		for (int colliderIndex = 0; colliderIndex < collidersComponents.Length; colliderIndex++)
		{
			if (!collidersComponents[colliderIndex].enabled)
			{
				continue;
			}

			float collidersSize = collidersComponents[colliderIndex].size.x > collidersComponents[colliderIndex].size.y ? collidersComponents[colliderIndex].size.x : collidersComponents[colliderIndex].size.y;
			float collidersOffset = collidersComponents[colliderIndex].offset.y + (collidersComponents[colliderIndex].gameObject != gameObject ? collidersComponents[colliderIndex].transform.localPosition.y : 0);

			Vector2 sizeOffsetMask = (collidersOffset + (directionMultiply) * mirrorMultiply * (collidersSize / 2)) * transformUpMask * mirrorMultiply + (Vector2)transform.position - directionMultiply * transformUpMask * raycastMinDistance;

			raycastPoints.Add(sizeOffsetMask + transformRightMask * (0.5f - raycastMinDistance));
			raycastPoints.Add(sizeOffsetMask - transformRightMask * (0.5f - raycastMinDistance));
		}

		List<RaycastHit2D> hits = new List<RaycastHit2D>();

		for (int i = 0; i < raycastPoints.Count; i++)
		{
			Debug.DrawRay(raycastPoints[i], positionMask, Color.cyan, 1f);
			hits.AddRange(Physics2D.RaycastAll(raycastPoints[i], positionMask, positionMask.magnitude, TetragonConstants.Layers.GetTowerMask()));
		}

		return hits.ToArray();
	}

	public bool NextPositionValid(Vector2 positionDelta)
	{
		// True when anything remains of the move after blocking and clamping.
		return GetNextPosition(positionDelta) - (Vector2)transform.position != Vector2.zero;
	}

	public void SnapToMin(AnimationCurve curve = null, float duration = 1f, Action finishCallback = null)
	{
		// The distance is measured from the current position, not from initialPosition. For
		// example, min -1.5 gives 3 tiles, which is 1.5 units down.
		int snapDistanceInTiles = (int)(Mathf.Abs(minMovementDelta * 2));

		AnimateToPosition(snapDistanceInTiles, false, Ease.Equation.OutQuad, duration, finishCallback);

	}

	public void SnapToGround(AnimationCurve curve = null, float duration = 1f)
	{
		// Counts 14 tiles minus the current position along up, expressed in half-unit tiles. For
		// example, up (0,1) and position y 3 give a correction of 6, so the tower moves 8 tiles (4
		// units) down.
		int snapDistanceInTiles = 14;
		int realX = Mathf.RoundToInt(transform.position.x * Mathf.RoundToInt(transform.up.x));
		int realY = Mathf.RoundToInt(transform.position.y * Mathf.RoundToInt(transform.up.y));

		float realPosition = Mathf.Abs(realY) + Mathf.Abs(realX);
		int correction = Mathf.RoundToInt(realPosition / 0.5f);
		snapDistanceInTiles -= correction;
		AnimateToPosition(snapDistanceInTiles, false, Ease.Equation.OutQuad, duration);
	}

	public Vector2 GetSnapTargetPosition()
	{
		// Restores the snap configuration, which PlayAnimateTween or StopTweenAnimation may have
		// cleared, before SnapToGrid plays the tween.
		SetSnapPotaTween();
		
		float gridSize = 1f;
		// Rounds the local position to the nearest whole unit. snapMask is the remaining offset,
		// for example (0,-0.4) for local y 2.4.
		Vector2 targetPosition = new Vector2(Mathf.Round(transform.localPosition.x * (1 / gridSize)) * gridSize, Mathf.Round(transform.localPosition.y * (1 / gridSize)) * gridSize);
		Vector2 snapMask = targetPosition - (Vector2)transform.localPosition;

		float mirrorModifier = Mathf.Sign(TetragonConstants.Constants.IsZero(snapMask.x)) * Mathf.Sign(TetragonConstants.Constants.IsZero(snapMask.y));
		float direction = Mathf.Sign(TetragonConstants.Constants.IsZero(transform.up.x)) * Mathf.Sign(TetragonConstants.Constants.IsZero(transform.up.y));

		BoxCollider2D[] collidersComponents = GetComponentsInChildren<BoxCollider2D>();
		for (int colliderIndex = 0; colliderIndex < collidersComponents.Length; colliderIndex++)
		{
			if (!collidersComponents[colliderIndex].enabled)
			{
				continue;
			}

			float collidersSize = collidersComponents[colliderIndex].size.x > collidersComponents[colliderIndex].size.y ? collidersComponents[colliderIndex].size.x : collidersComponents[colliderIndex].size.y;
			float collidersOffset = collidersComponents[colliderIndex].offset.y + (collidersComponents[colliderIndex].gameObject != gameObject ? collidersComponents[colliderIndex].transform.localPosition.y : 0);

			// Probe points sit at the leading collider edge, shifted by the snap offset and pulled
			// back by the skin, at ±0.25 along right.
			Vector2[] raycastPoints = new Vector2[]
			{
				(Vector2)transform.position + (collidersOffset + collidersSize / 2 * mirrorModifier * direction) * (Vector2)transform.up + (Vector2)transform.right * 0.5f / 2f + snapMask - snapMask.normalized * raycastMinDistance,
				(Vector2)transform.position + (collidersOffset + collidersSize / 2 * mirrorModifier * direction) * (Vector2)transform.up - (Vector2)transform.right * 0.5f / 2f + snapMask - snapMask.normalized * raycastMinDistance
			};

			for (int raycastIndex = 0; raycastIndex < raycastPoints.Length; raycastIndex++)
            {
				Collider2D[] overlaps = Physics2D.OverlapPointAll(raycastPoints[raycastIndex], TetragonConstants.Layers.GetTowerMask());
				for (int j = 0; j < overlaps.Length; j++)
				{
					// If another tower-layer collider occupies a probe point, the tower snaps the
					// other way by rounding from half a unit back. For example, 2.4 − (−1·0.5) =
					// 2.9 rounds to 3.
					if (overlaps[j].gameObject != gameObject && overlaps[j].transform.parent != transform && overlaps[j] != null)
					{
						targetPosition = new Vector2(
							Mathf.Round((transform.localPosition.x - snapMask.normalized.x * 0.5f) * (1 / gridSize)) * gridSize,
							Mathf.Round((transform.localPosition.y - snapMask.normalized.y * 0.5f) * (1 / gridSize)) * gridSize
							);

						return targetPosition;
					}
				}
			}
        }

		return targetPosition;
	}

	/// <summary>
	/// Snaps the tower objects to the grid
	/// </summary>
	public Vector2 SnapToGrid()
	{
		// If the tower already sits on the target, no tween will run, so the finish event is sent
		// directly. Otherwise the tween's finish callback sends the same event.
		Vector2 targetPosition = GetSnapTargetPosition();
		
		if (TetragonConstants.Constants.IsZero(((Vector2)transform.localPosition - targetPosition).magnitude) == 0f)
        {
			OnFinishMovingInvoker(gameObject);
			return targetPosition;
        }

		potaTween.SetPosition(transform.localPosition, targetPosition, true, false);
		potaTween.Play();
		return targetPosition;
	}

	public bool CheckForPlayerCollision(Vector2 deltaPosition)
	{
		// True if any cast along deltaPosition hits an object tagged Player.
		RaycastHit2D[] hits = GetCollisions(deltaPosition);
		for (int i = 0; i < hits.Length; i++)
        {
			if (hits[i].collider.gameObject.CompareTag("Player"))
            {
				return true;
            }
        }
		return false;
	}

	public void OnFinishMovingInvoker(GameObject argument)
	{
		// The argument is ignored. The parameter only lets this method serve as a tween finish
		// callback.
		GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_SNAP_ANIMATION, this);
	}

	public void InitializeObjects(int size)
	{
		// Stacks size sprite objects and size glow objects downward, one world unit apart,
		// starting at the tower's position. A BoxCollider2D must already be on the root.
		spritesList = new List<GameObject>();
		for (int i = 0; i < size; i++)
		{
			Vector3 position = transform.position - new Vector3(0, i, 0);
			GameObject newSpriteObject = Instantiate(spriteObject, position, Quaternion.identity, transform);
			newSpriteObject.name = "SpriteObject";
			spritesList.Add(newSpriteObject);
		}

		spritesGlowList = new List<GameObject>();
		for (int i = 0; i < size; i++)
		{
			Vector3 position = transform.position - new Vector3(0, i, 0);
			GameObject newSpriteGlowObject = Instantiate(spriteGlowObject, position, Quaternion.identity, transform);
			newSpriteGlowObject.name = "SpriteGlowObject";
			spritesGlowList.Add(newSpriteGlowObject);
		}

		BoxCollider2D bc = GetComponent<BoxCollider2D>();
		
		// Fits the root collider to the stack. For example, size 4 gives height 4 and offset -1.5,
		// which covers the tiles at 0, -1, -2 and -3.
		bc.size = new Vector2(1, size);
		
		bc.offset = new Vector2(0, -(float)(size - 1) / 2);
	}

	public void RedefineTheme(List<Sprite> topSprites,
		List<Sprite> bodySprites,
		List<Sprite> topGlowSprites,
		List<Sprite> bodyGlowSprites,
		List<Sprite> topSteamSprites,
		List<Sprite> bodySteamSprites,
		List<Sprite> topMirrorSprites,
		List<Sprite> bodyMirrorSprites,
		List<Sprite> singleTopSteamSprites,
		List<Sprite> singleTopGlowSprites,
		List<Sprite> singleTopSprites,
		Sprite middleTopSprites,
		List<Sprite> backSprites,
		string currentThemeName,
		Color glowColor,
		Color steamColor)
	{
		// The lists are kept by reference. The four display layers are then rebuilt. The steam
		// prefab is loaded from Resources when it is unassigned, and only the steam layer receives
		// the theme name used by ProcessSpriteSteamGlow.
		themeName = currentThemeName;
		towerBack = backSprites;
		towerMiddleTop = middleTopSprites;
		towerSingleTop = singleTopSprites;
		towerTopSprites = topSprites;
		towerBodySprites = bodySprites;
		towerSingleTopGlow = singleTopGlowSprites;
		towerTopGlowSprites = topGlowSprites;
		towerBodyGlowSprites = bodyGlowSprites;
		towerSingleTopSteam = singleTopSteamSprites;
		towerTopSteamSprites = topSteamSprites;
		towerBodySteamSprites = bodySteamSprites;
		towerTopMirrorSprites = topMirrorSprites;
		towerBodyMirrorSprites = bodyMirrorSprites;

		this.glowColor = glowColor;
		this.steamColor = steamColor;

		SetDisplayObjects(topSprites, bodySprites, ref spritesList, spriteObject, "Default_SpriteObject", Color.white);
		SetDisplayObjects(topGlowSprites, bodyGlowSprites, ref spritesGlowList, spriteGlowObject, "Glow_SpriteObject", glowColor);
		if (spriteSteamObject == null)
        {
			spriteSteamObject = Resources.Load<GameObject>("TowerSpriteSteam");
		}
		SetDisplayObjects(topSteamSprites, bodySteamSprites, ref spritesSteamList, spriteSteamObject, "Steam_SpriteObject", steamColor, themeName);
		SetDisplayObjects(topMirrorSprites, bodyMirrorSprites, ref spritesMirrorList, spriteMirrorObject, "Mirror_SpriteObject", Color.white);
	}

	private void SetDisplayObjects(
		List<Sprite> topDisplaySprites,
		List<Sprite> bodyDisplaySprites,
		ref List<GameObject> displayObjectsList,
		GameObject displayObject,
		string objectsName,
		Color color,
		string towerThemeName = "")
    {
		// A layer with no top and no body sprites loses all its objects. Otherwise the objects are
		// recreated only when their count differs from TowerSize. The list is passed by ref
		// because it may be replaced.
		if (topDisplaySprites.Count + bodyDisplaySprites.Count > 0)
		{
			if (displayObjectsList.Count != TowerSize)
			{
				for (int i = 0; i < displayObjectsList.Count; i++)
				{
					DestroyImmediate(displayObjectsList[i]);
				}
				displayObjectsList = new List<GameObject>();
				for (int i = 0; i < TowerSize; i++)
				{
					Vector3 position = new Vector3(0, -i, 0);
					GameObject newDisplayObject = Instantiate(displayObject, transform);
					newDisplayObject.transform.localPosition = position;
					newDisplayObject.name = objectsName;
					displayObjectsList.Add(newDisplayObject);
				}
			}
			// Top sprites fill the first tiles in order, and body sprites cycle through the rest.
			// For example, TowerSize 5, 1 top and 2 body give top0, body1, body0, body1, body0.
			// Top sprites beyond TowerSize end the method before any body sprites are set.
			if (topDisplaySprites.Count > 0)
			{
				for (int i = 0; i < topDisplaySprites.Count; i++)
				{
					if(i >= TowerSize)
                    {
						return;
                    }
					SpriteRenderer spriteRenderer = displayObjectsList[i].GetComponent<SpriteRenderer>();
					spriteRenderer.sprite = topDisplaySprites[i];
					spriteRenderer.color = color;
					if(towerThemeName != string.Empty)
                    {
						// Dropping the final character lets a theme name one character longer than
						// a key match it.
						string themeNameRoot = towerThemeName.Substring(0, towerThemeName.Length-1);
						if(ProcessSpriteSteamGlow.ContainsKey(themeNameRoot))
                        {
							ProcessSpriteSteamGlow[themeNameRoot](spriteRenderer);
                        }
                    }
				}
			}
			if (bodyDisplaySprites.Count > 0)
			{
				for (int i = topDisplaySprites.Count; i < displayObjectsList.Count; i++)
				{
					if(i >= TowerSize)
                    {
						return;
                    }
					SpriteRenderer spriteRenderer = displayObjectsList[i].GetComponent<SpriteRenderer>();
					spriteRenderer.sprite = bodyDisplaySprites[i % bodyDisplaySprites.Count];
					spriteRenderer.color = color;
					if (towerThemeName != string.Empty)
					{
						string themeNameRoot = towerThemeName.Substring(0, towerThemeName.Length - 1);
						if (ProcessSpriteSteamGlow.ContainsKey(themeNameRoot))
						{
							ProcessSpriteSteamGlow[themeNameRoot](spriteRenderer);
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < displayObjectsList.Count; i++)
			{
				DestroyImmediate(displayObjectsList[i]);
			}
			displayObjectsList.Clear();
		}
	}

	private void CreateTowerBackObject(int index)
	{
		// The counter is increased before the sprite is chosen, so the first back tile takes
		// towerBack[1 % size]. Any earlier object in the slot is destroyed first, and the new one
		// copies the tile's sprite position at sorting order 50.
		totalBackTiles++;
		if (towerBackTile[index] != null && towerBackTile[index].ToString() == "null")
		{
			towerBackTile[index] = null;
		}
		if (towerBackTile[index] != null)
		{
			DestroyImmediate(towerBackTile[index]);
		}
		if (towerBack.Count == 0)
		{
			Debug.LogWarning("No background sprite set on theme : " + themeName + " or tower : " + gameObject.name + " must have its theme updated");
			return;
		}
		GameObject newTowerObject = Instantiate(spriteObject, spritesList[index].transform.position, Quaternion.identity, transform);
		newTowerObject.name = "BackSpriteObject";
		int size = towerBack.Count;
		newTowerObject.GetComponent<SpriteRenderer>().sprite = towerBack[totalBackTiles % size];
		newTowerObject.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
		newTowerObject.GetComponent<SpriteRenderer>().sortingOrder = 50;
		towerBackTile[index] = newTowerObject;
	}

	public void UpdateEdgeTileSprites()
	{
		// Walks runs of solid tiles. first means the next solid tile opens a run. That tile gets
		// an unflipped top sprite, and later tiles index top sprites by run position, then cycle
		// through body sprites.
		bool first = false;
		if (CollidersSignature.Length > 0)
        {
			first = CollidersSignature[0];
        }
		if (towerTopSprites == null || towerTopSprites.Count == 0 || towerBodySprites == null || towerBodySprites.Count == 0)
		{
			return;
		}
		int total = 0;
		for (int i = 0; i < spritesList.Count; i++)
		{
			if (CollidersSignature[i])
			{
				total++;
				if (first)
				{
					total = 1;
					first = false;
					spritesList[i].GetComponent<SpriteRenderer>().sprite = towerTopSprites[0];
					spritesList[i].GetComponent<SpriteRenderer>().flipY = false;
					if (spritesGlowList.Count > i)
					{
						spritesGlowList[i].GetComponent<SpriteRenderer>().sprite = towerTopGlowSprites[0];
						spritesGlowList[i].GetComponent<SpriteRenderer>().flipY = false;
					}
					if (spritesSteamList.Count > i)
					{
						spritesSteamList[i].GetComponent<SpriteRenderer>().sprite = towerTopSteamSprites[0];
						spritesSteamList[i].GetComponent<SpriteRenderer>().flipY = false;
					}
				}
				else
				{
					Sprite bSprite;
					Sprite bGSprite = null;
					Sprite bSSprite = null;
					// modTotal is the zero-based position within the run. For example, with 2 top
					// sprites and 3 body sprites, position 4 takes body[(4−2)%3] = body[2].
					int modTotal = total - 1;
					if (modTotal < towerTopSprites.Count)
					{
						bSprite = towerTopSprites[modTotal];
					}
					else
					{
						bSprite = towerBodySprites[(modTotal - towerTopSprites.Count) % towerBodySprites.Count];
					}
					if (modTotal < towerTopGlowSprites.Count)
					{
						bGSprite = towerTopGlowSprites[modTotal];
					}
					else if (towerBodyGlowSprites.Count > 0)
					{
						bGSprite = towerBodyGlowSprites[(modTotal - towerTopGlowSprites.Count) % towerBodyGlowSprites.Count];
					}
					if (modTotal < towerTopSteamSprites.Count)
					{
						bSSprite = towerTopSteamSprites[modTotal];
					}
					else if (towerBodySteamSprites.Count > 0)
					{
						bSSprite = towerBodySteamSprites[(modTotal - towerTopSteamSprites.Count) % towerBodySteamSprites.Count];
					}

					spritesList[i].GetComponent<SpriteRenderer>().sprite = bSprite;
					spritesList[i].GetComponent<SpriteRenderer>().flipY = false;
					if (spritesGlowList.Count > i && towerTopGlowSprites.Count > 0)
					{
						spritesGlowList[i].GetComponent<SpriteRenderer>().sprite = bGSprite;
						spritesGlowList[i].GetComponent<SpriteRenderer>().flipY = false;
					}
					if (spritesSteamList.Count > i && towerTopSteamSprites.Count > 0)
					{
						spritesSteamList[i].GetComponent<SpriteRenderer>().sprite = bSSprite;
						spritesSteamList[i].GetComponent<SpriteRenderer>().flipY = false;
					}
				}
			}
			else if (!first)
			{
				// A gap closes the run: its last tile gets the single-top sprite if the run is one
				// tile long, otherwise the top sprite flipped vertically. Caps are only written
				// when a gap follows a run.
				first = true;
				if (i > 0)
				{
					if (total == 1 && towerSingleTop != null && towerSingleTop.Count > 0)
					{
						spritesList[i - 1].GetComponent<SpriteRenderer>().sprite = towerSingleTop[0];
						if (spritesGlowList.Count > i - 1 && towerSingleTopGlow.Count > 0)
						{
							spritesGlowList[i - 1].GetComponent<SpriteRenderer>().sprite = towerSingleTopGlow[0];
						}
						if (spritesSteamList.Count > i - 1 && towerSingleTopSteam.Count > 0)
						{
							spritesSteamList[i - 1].GetComponent<SpriteRenderer>().sprite = towerSingleTopSteam[0];
						}
					}
					else
					{
						spritesList[i - 1].GetComponent<SpriteRenderer>().sprite = towerTopSprites[0];
						spritesList[i - 1].GetComponent<SpriteRenderer>().flipY = true;
						if (spritesGlowList.Count > i - 1)
						{
							spritesGlowList[i - 1].GetComponent<SpriteRenderer>().sprite = towerTopGlowSprites[0];
							spritesGlowList[i - 1].GetComponent<SpriteRenderer>().flipY = true;
						}
						if (spritesSteamList.Count > i - 1)
						{
							spritesSteamList[i - 1].GetComponent<SpriteRenderer>().sprite = towerTopSteamSprites[0];
							spritesSteamList[i - 1].GetComponent<SpriteRenderer>().flipY = true;
						}
					}
				}
				// Runs of three take towerMiddleTop on the second-to-last tile. Longer runs take
				// towerTopSprites[1], flipped. For example, [T,T,T,F] gives tile 1 the middle
				// sprite.
				if (total == 3 && towerMiddleTop)
				{
					spritesList[i - 2].GetComponent<SpriteRenderer>().sprite = towerMiddleTop;
				}
				if (total >= 4 && towerMiddleTop)
				{
					spritesList[i - 2].GetComponent<SpriteRenderer>().sprite = towerTopSprites[1];
					spritesList[i - 2].GetComponent<SpriteRenderer>().flipY = true;
					if (spritesGlowList.Count > i - 2)
					{
						spritesGlowList[i - 2].GetComponent<SpriteRenderer>().sprite = towerTopGlowSprites[0];
						spritesGlowList[i - 2].GetComponent<SpriteRenderer>().flipY = true;
					}
					if (spritesSteamList.Count > i - 2)
					{
						spritesSteamList[i - 2].GetComponent<SpriteRenderer>().sprite = towerTopSteamSprites[0];
						spritesSteamList[i - 2].GetComponent<SpriteRenderer>().flipY = true;
					}
				}
			}
		}
	}

	public void UpdateBackSprites()
	{
		// Empty tiles get a back tile, and solid tiles lose any they had. The slot array is
		// allocated once, at the signature's length.
		totalBackTiles = 0;

		if (towerBackTile == null || towerBackTile.Length == 0)
		{
			towerBackTile = new GameObject[CollidersSignature.Length];
		}

		for (int i = 0; i < spritesList.Count; i++)
		{
			if (!CollidersSignature[i])
			{
				CreateTowerBackObject(i);
			}
			else if (towerBackTile[i] != null)
			{
				DestroyImmediate(towerBackTile[i]);
			}
		}
	}

	/// <summary>
	/// Changes the amount of colliders on the Tower
	/// </summary>
	public void UpdateColliders()
	{
		// Collects runs of solid tiles as [start,end). For example, [T,T,F,T] gives (0,2) and
		// (3,4). A run that reaches the end is closed after the loop.
		List<Vector2Int> spaces = new List<Vector2Int>();

		int start = 0;
		int end = 0;

		bool first = true;

		for (int i = 0; i < CollidersSignature.Length; i++)
		{
			if (CollidersSignature[i])
			{
				if (first)
				{
					start = i;
					first = false;
				}
			}
			else if (!first)
			{
				end = i;
				first = true;
				spaces.Add(new Vector2Int(start, end));
			}
		}
		if (!first)
		{
			end = CollidersSignature.Length;
			spaces.Add(new Vector2Int(start, end));
		}

		BoxCollider2D[] boxColliders = GetComponents<BoxCollider2D>();

		// The root colliders are rebuilt only when their count differs from the run count. They
		// are fetched again afterward, because the new array holds only nulls.
		if (boxColliders.Length != spaces.Count)
		{
			for (int i = 0; i < boxColliders.Length; i++)
			{
				DestroyImmediate(boxColliders[i]);
			}

			boxColliders = new BoxCollider2D[spaces.Count];
			for (int i = 0; i < boxColliders.Length; i++)
			{
				gameObject.AddComponent<BoxCollider2D>();
			}

			boxColliders = GetComponents<BoxCollider2D>();
		}

		for (int i = 0; i < spaces.Count; i++)
		{
			// Each collider covers its run. For example, run (0,2) gives height 2 and offset -0.5,
			// which spans tiles 0 and -1, and run (3,4) gives offset -3.
			int size = spaces[i].y - spaces[i].x;
			int position = spaces[i].x;
			boxColliders[i].size = new Vector2Int(1, size);
			boxColliders[i].offset = new Vector2(0, -position - size / 2f + 0.5f);
		}
	}

	public void UpdateSpriteObjects()
	{
		// Writes the signature to activeSelf for each layer whose object count matches it. Layers
		// of any other count are left as they are.
		if (spritesList.Count == CollidersSignature.Length)
		{
			for (int i = 0; i < spritesList.Count; i++)
			{
				spritesList[i].SetActive(CollidersSignature[i]);
			}
		}
		if (spritesGlowList.Count == CollidersSignature.Length)
		{
			for (int i = 0; i < spritesGlowList.Count; i++)
			{
				spritesGlowList[i].SetActive(CollidersSignature[i]);
			}
		}
        if (spritesSteamList.Count == CollidersSignature.Length)
        {
            for (int i = 0; i < spritesSteamList.Count; i++)
            {
                spritesSteamList[i].SetActive(CollidersSignature[i]);
            }
        }
		if (spritesMirrorList.Count == CollidersSignature.Length)
		{
			for (int i = 0; i < spritesMirrorList.Count; i++)
			{
				spritesMirrorList[i].SetActive(CollidersSignature[i]);
			}
		}
	}

	public void UpdateCollidersSignature()
    {
		// Reads activeSelf from the main sprites, the opposite of UpdateSpriteObjects. Assigning
		// through the property first sets the field, so the getter calls below do not recurse.
		CollidersSignature = new bool[spritesList.Count];
		for (int i = 0; i < CollidersSignature.Length; i++)
		{
			CollidersSignature[i] = spritesList[i].activeSelf;
		}
	}

	public bool CheckForCollisionUpward()
	{
		float distance = 0.25f;
        bool isColliding = false;

		// Any hit on the Tower layer from another object, including this tower's children, counts
		// as a collision.
		for (int i = 0; i < collisionPivot.Length; i++)
		{
			RaycastHit2D[] hits = Physics2D.RaycastAll(collisionPivot[i].position,
			transform.up, distance, LayerMask.GetMask("Tower"));

			for (int i1 = 0; i1 < hits.Length; i1++)
			{
				if (hits[i1].collider.gameObject != gameObject)
				{
					isColliding = true;
				}
			}
		}

		return isColliding;
	}

	public bool IsTowerAtMaxPosition()
    {
        // Compares against the world target using Unity's Vector3 equality, which allows a tiny
        // tolerance.
        if (transform.position == (Vector3)(initialPosition + (Vector2)transform.up * maxMovementDelta))
        {
			return true;
        }

		return false;
    }

	public bool IsTowerAtMinPosition()
	{
		if (transform.position == (Vector3)(initialPosition + (Vector2)transform.up * minMovementDelta))
		{
			return true;
		}

		return false;
	}

	public SurfaceType GetSurfaceType()
	{
		return surfaceType;
	}

	private void SetSnapPotaTween()
	{
		// Snap configuration: 0.15 s with OutCubic easing, plus a finish callback that dispatches
		// the snap-finished event.
		potaTween.Clear();
		potaTween.SetDuration(0.15f);
		potaTween.SetEaseEquation(Ease.Equation.OutCubic);
		potaTween.AddFinishCallback(OnFinishMovingInvoker);
	}

	public void StopTweenAnimation()
    {
		// Clearing also removes the snap configuration until GetSnapTargetPosition sets it again.
		potaTween.Stop();
		potaTween.Clear();
	}

	public void StartPlayerCrushingAnimation()
	{
		// Only logs and stops the tween.
		Debug.Log("We're crushing the player...");
		StopTweenAnimation();
	}
}
