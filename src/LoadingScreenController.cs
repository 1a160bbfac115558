/*
 * Drives a loading-screen timeline in stages. LoadScreenReady freezes the director and requests
 * the game load. A RESUME_LOADING event restarts playback and plays the hide tween. Setting resume
 * from outside dispatches LOAD_NEXT_AMBIENT on the next Update.
 */
using UnityEngine;
using System;
using UnityEngine.Playables;

public class LoadingScreenController : MonoBehaviour, IGameEventListener {
  [SerializeField]
  private PotaTween hideImagesTween;
  [SerializeField]
  private PlayableDirector director;

  public bool resume;

  private void Awake() {
    Register();
  }

  private void Update() {
    // The flag is cleared first so the event is dispatched once per set.
    if (resume) {
      resume = false;
      GameEventManager.Instance.DispatchEvent(GameEvent.LOAD_NEXT_AMBIENT);
    }
  }

  private void OnDestroy() {
    Unregister();
  }

  public void Pause() {
    // Speed 0 on the root playable holds the timeline on its current frame, and Resume sets it
    // back to 1.
    director.playableGraph.GetRootPlayable(0).SetSpeed(0);
  }

  public void LoadScreenReady() {
    Pause();
    GameEventManager.Instance.DispatchEvent(GameEvent.START_GAME_LOAD);
  }

  public void Resume() {
    director.playableGraph.GetRootPlayable(0).SetSpeed(1);
  }

  public void HideScreen() {
    hideImagesTween.Play();
  }

  #region IGameEventListener implementation
  public void Register() {
    GameEventManager.Instance.RegisterListener(GameEvent.RESUME_LOADING, this);
  }

  public void Unregister() {
    GameEventManager.Unregister(GameEvent.RESUME_LOADING, this);
  }

  public bool IsListening() {
    return gameObject.activeSelf;
  }

  public void OnEvent(Enum gameEvent, object infoObject = null) {
    Resume();
    hideImagesTween.Play();
  }
  #endregion

}
