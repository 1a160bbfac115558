#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif
using FMOD.Studio;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Script for the behaviour of the Tower when released. This tower collapses when nothing is holding it
/// </summary>
[RequireComponent(typeof(TowerBehaviour))]
public class LooseTowerBehaviour : MonoBehaviour, IGameEventListener {
	
	[SerializeField]
	private float acceleration = 0.5f;
	
	[SerializeField]
	private bool canInteract;
	
	[SerializeField]
	private UnityEvent onTowerLand;

	private bool finishMove;

	private TowerBehaviour tower;

	private bool deactivatedForTransition;

	private Enum[] eventsToListen = {
		TowerEvent.FINISHED_TOWER_SNAP_ANIMATION,
		TowerEvent.FINISHED_TOWER_MOVE,
		RotationEvent.WORLD_ROTATION_MATRIX_UPDATED,
		PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED,
		TowerEvent.TOWER_MOVE
	};

	private bool moved;

	private void Awake()
	{
		tower = GetComponent<TowerBehaviour>();
		tower.InputEnabled = canInteract;
		acceleration *= UnityEngine.Random.Range(0.5f, 1.5f);
	}

	/// <summary>
	/// Will test if this tower must collapse
	/// </summary>
	public void BeginLevelAction()
	{
		Register();
		OnDrop();
	}
	
	/// <summary>
	/// Stops this tower from collapsing during the level transition
	/// </summary>
	public void EndLevelAction()
	{
		deactivatedForTransition = true;
	}

	private void OnDestroy()
	{
		Unregister();
	}

	/// <summary>
	/// Return if it will move
	/// </summary>
	public bool DetectDrop()
	{
		Vector2 upVector = DirectionOperations.DirectionToVector(Direction.UP, true);
		Vector2 towerUpVector = transform.up;
		bool up = towerUpVector == upVector;
		bool down = -towerUpVector == upVector;
		if (down)
			return tower.CanMoveToMaxPosition();
		if (up)
			return tower.CanMoveToMinPosition();
		return false;
	}

	public void Register()
	{
		GameEventManager.Instance.RegisterListener(eventsToListen, this);
	}

	public void Unregister()
	{
		GameEventManager.Unregister(eventsToListen, this);
	}

	public bool IsListening()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Will decide what to do if it receives a game event
	/// </summary>
	/// <param name="gameEvent">The received game event</param>
	/// <param name="infoObject">An optional object containing additional information.</param>
	public void OnEvent(Enum gameEvent, object infoObject = null)
	{
		if (gameEvent.IsEquals(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED))
		{
			OnDrop();
		}
		else if (gameEvent.IsEquals(TowerEvent.FINISHED_TOWER_MOVE))
		{
			if (!GetComponent<TowerBehaviour>().MovingWithPhysics)
			{
				finishMove = true;
				OnDrop();
			}
		}
		else if (gameEvent.IsEquals(TowerEvent.FINISHED_TOWER_SNAP_ANIMATION))
		{
			if (finishMove)
			{
				finishMove = false;
			}
		}
		else if (gameEvent.IsEquals(TowerEvent.TOWER_MOVE))
		{
			
			var tower = GetComponent<TowerBehaviour>();
			
			if ((TowerBehaviour) infoObject == tower)
			{
				if (tower.MovingWithPhysics)
				{
					finishMove = true;
					GetComponent<TowerBehaviour>().StopAnimatingWithPhysics();
				}
			}
		}
	}

	private void OnLand()
	{
		if (onTowerLand != null)
			onTowerLand.Invoke();
		if (moved)
		{
			AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_BUMP_LOOSE],
				true);
			moved = false;
		}
	}
	
	private void OnDrop()
	{
		if (deactivatedForTransition)
			return;
		if (DetectDrop ()) {
			Vector2 upVector = DirectionOperations.DirectionToVector(Direction.UP, true);
			Vector2 towerUpVector = transform.up;
			bool up = towerUpVector == upVector;
			bool down = -towerUpVector == upVector;
			float multi = towerUpVector.x + towerUpVector.y;
			if (!WillItMove(down ? towerUpVector : -towerUpVector))
				return;
			AudioManager.Instance.PlaySoundEffect(
				TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_FALL_LOOSE], true);
			moved = true;
			if (down)
				tower.MoveToMaxPositionWithPhysics(acceleration * multi, OnLand);
			else if (up)
				tower.MoveToMinPositionWithPhysics(acceleration * multi, OnLand);
		}
	}

	public bool WillItMove(Vector2 direction)
	{
		Vector2 positionDelta = 13 * direction;
		Vector2 targetPos = tower.GetNextPosition(positionDelta, false);
		if (TetragonConstants.Constants.IsZero((targetPos - (Vector2)transform.position).magnitude) == 0)
			return false;
		return true;
	}
}
