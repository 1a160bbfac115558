#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif
using FMOD.Studio;
using UnityEngine;
using System;

/// <summary>
/// The Behaviour for the Steam Tower. This tower moves periodically.
/// </summary>
public class SteamTowerBehaviour : MonoBehaviour, IGameEventListener
{
	[SerializeField]
	private float timerScale = 1f;

	private bool deadly;
	
	[SerializeField]
	private TimerTargetType targetType;

	private PotaTween potaTween;
	private PotaTween potaTweenZero;
	
	/// <summary>
	/// True if this tower is moving because the player did
	/// </summary>
	private bool inputMovingThisTower;

	private TowerBehaviour towerBehaviour;
	private EventInstance burningSFX;
	
	/// <summary>
	/// Array of events that this tower will listen to.
	/// </summary>
	private Enum[] eventsToRegister = {TowerEvent.FINISHED_TOWER_SNAP_ANIMATION, TowerEvent.STEAM_TOWER_FINISHED_ONE_MOVE,
		 TowerEvent.TOWER_MOVE, TowerEvent.PHYSICS_ANIMATION_FINISHED, PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED};

	/// <summary>
	/// Delay between each move
	/// </summary>
	private float delay = 1;

	/// <summary>
	/// Get or Set the deadly state for this Steam Tower
	/// </summary>
	public bool Deadly
	{
		get { return deadly; }
		set { deadly = value; }
	}

	private void Awake()
	{
		towerBehaviour = GetComponent<TowerBehaviour>();
		potaTween = PotaTween.Create(gameObject, 9);
		potaTweenZero = PotaTween.Create(gameObject, 0);
		Register();
	}

	private void OnDestroy()
	{
		if (!burningSFX.Equals(default(EventInstance)))
			AudioManager.Instance.StopLoopingSoundEffect(burningSFX);
		Unregister();
	}

	public void StartTimerWithDelay(float delay)
	{
		if (FinishedMovingTimer() || !WillItMove(false))
			return;
		if (potaTween.IsPlaying)
			return;
		potaTween.Clear();
		potaTween.SetDuration(delay);
		potaTween.Play(() =>
		{
			PlaySound();
			StartTimerBehaviour();
		});
		towerBehaviour.OnSteamStart();
	}

	private void OnAutoMovimentFinished()
	{
		towerBehaviour.OnSteamFinish();
		deadly = false;
		towerBehaviour.InputEnabled = true;
		AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_SMOKE_STEAM]
			, true);
		AudioManager.Instance.StopLoopingSoundEffect(burningSFX);
		GameEventManager.Instance.DispatchEvent(TowerEvent.STEAM_TOWER_COOLED_DOWN);
	}

	public void StartTimerBehaviour()
	{
		if (FinishedMovingTimer() || !WillItMove(true)) 
		{
			OnAutoMovimentFinished();
			return;
		}

		WaitForCurrentSnapAnimationToFinish();

		var targetPosition = GetTargetPosition();
		var positionDelta = targetPosition - (Vector2) transform.localPosition;
		var snapScale = Mathf.Sign(TetragonConstants.Constants.IsZero(positionDelta.x)) * Mathf.Sign(TetragonConstants.Constants.IsZero(positionDelta.y));

		towerBehaviour.AnimateToPosition(positionDelta, 1 * timerScale, snapScale, 
			() =>{
				AudioManager.Instance.PlaySoundEffect(
					TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_STEPMOVEMENT_STEAM], false);
				GameEventManager.Instance.DispatchEvent(TowerEvent.STEAM_TOWER_FINISHED_ONE_MOVE, towerBehaviour);
				TweenFinishCallback();
			},
			() => {
				if (towerBehaviour.CheckForPlayerCollision(positionDelta * 0.125f))
				{
					potaTweenZero.Stop(); //If the player dies, we can no need to complete this tween
					GameEventManager.Instance.DispatchEvent(GameEvent.KILL_PLAYER); //Will die if pushed by the steam
				}
			});
	
		deadly = true;
		
		GameEventManager.Instance.DispatchEvent(TowerEvent.STEAM_TOWER_WARMED_UP);
	}

	/// <summary>
	/// Callback for EaseInSine method when the time elapsed is the same as the wait parameter
	/// </summary>
	private void TweenFinishCallback()
	{
		StartTimerBehaviour();
	}

	/// <summary>
	/// Returns true if this tower has finished moving
	/// </summary>
	private bool FinishedMovingTimer()
	{
		switch (targetType)
		{
			case TimerTargetType.MIN:
				if (towerBehaviour.IsTowerAtMinPosition())
					return true;
				break;
			case TimerTargetType.MAX:
				if (towerBehaviour.IsTowerAtMaxPosition())
					return true;
				break;
			case TimerTargetType.INITIAL:
				if (TetragonConstants.Constants.IsZero(transform.localPosition.magnitude) == 0)
					return true;
				break;
		}

		return false;
	}

	/// <summary>
	/// Waits for the eventual snapping animation to finish so we call StartTimerBehaviour
	/// </summary>
	private void WaitForCurrentSnapAnimationToFinish()
	{
		if (potaTweenZero.IsPlaying)
		{
			potaTweenZero.AddFinishCallback(a => { TweenFinishCallback(); });
		}
	}

	/// <summary>
	/// Gets the target position for this tower following the cycle of going for the max to the min position.
	/// </summary>
	private Vector2 GetTargetPosition()
	{
		Vector2 targetPosition;

		if (targetType == TimerTargetType.INITIAL)
		{
			if (transform.localPosition.magnitude >= 1)
			{
				targetPosition = transform.localPosition - transform.localPosition/transform.localPosition.magnitude;
			}
			else
			{
				targetPosition = Vector2.zero;
			}
		}
		else
		{
			Vector2 center = Vector2.zero;
			if (targetType == TimerTargetType.MIN)
			{
				center = towerBehaviour.MinMovementDelta * transform.up;
			}
			else if (targetType == TimerTargetType.MAX)
			{
				center = towerBehaviour.MaxMovementDelta * transform.up;
			}

			var centerPositionDelta = center - (Vector2) transform.localPosition;


			if (centerPositionDelta.magnitude >= 1)
			{
				targetPosition = (Vector2)transform.localPosition + centerPositionDelta/centerPositionDelta.magnitude;
			}
			else
			{
				targetPosition = center;
			}	
		}

		return targetPosition;
	}

	/// <summary>
	/// If there is no obstacle no the path, this will return true.
	/// </summary>
	private bool WillItMove(bool considerPlayer)
	{
		var targetPos = GetTargetPosition();
		var positionDelta = targetPos - (Vector2) transform.localPosition;

		Vector2 newPos = towerBehaviour.GetNextPosition(positionDelta, considerPlayer);
		return ((Vector2)transform.position - newPos).magnitude > 0.001f;
	}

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
		return gameObject.activeInHierarchy;
	}

	public void OnEvent(Enum gameEvent, object infoObject = null)
	{
		if (gameEvent.IsEquals(TowerEvent.FINISHED_TOWER_SNAP_ANIMATION))
		{
			if((TowerBehaviour) infoObject == towerBehaviour)
			{
				inputMovingThisTower = false;
			}

			StartTimerWithDelay(delay);
		}
		else if (gameEvent.IsEquals(TowerEvent.PHYSICS_ANIMATION_FINISHED))
		{
			if((TowerBehaviour) infoObject == towerBehaviour)
			{
				inputMovingThisTower = false;
			}

			StartTimerWithDelay(delay);
		}
		else if (gameEvent.IsEquals(TowerEvent.TOWER_MOVE))
		{
			if ((TowerBehaviour) infoObject == towerBehaviour)
			{
				if (deadly)
				{
					OnAutoMovimentFinished();
					towerBehaviour.StopAnimationToPosition();
				}
				
				inputMovingThisTower = true;
			}
		}
		else if(gameEvent.IsEquals(TowerEvent.STEAM_TOWER_FINISHED_ONE_MOVE))
		{
			if (!inputMovingThisTower && (TowerBehaviour) infoObject != towerBehaviour)
			{
				StartTimerWithDelay(delay);
			}
		}
		else if (gameEvent.IsEquals(PlayerEvent.ENTER_PORTAL_ANIMATION_FINISHED))
		{
			potaTween.Stop();
			potaTweenZero.Stop();
		}
	}
	
	void PlaySound()
	{
		PLAYBACK_STATE state;
		burningSFX.getPlaybackState(out state);
		if (state == PLAYBACK_STATE.PLAYING)
			AudioManager.Instance.StopLoopingSoundEffect(burningSFX);
		burningSFX = AudioManager.Instance.PlayLoopingSoundEffect(
			TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.TOWER_BURNING_STEAM], true);
	}

}
