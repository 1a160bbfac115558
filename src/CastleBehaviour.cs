/*
 * Plays the castle animation whenever the OPEN_CASTLE level event arrives. It registers for that
 * event in Start, unregisters in OnDestroy, and reports itself listening only while active in the
 * hierarchy.
 */
using System;
using UnityEngine;

public class CastleBehaviour : MonoBehaviour, IGameEventListener
{
    private Animator animator;

    private void Start()
    {
        Register();
        animator = GetComponent<Animator>();

    }

    void OnDestroy()
    {
        Unregister();
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(LevelEvent.OPEN_CASTLE, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(LevelEvent.OPEN_CASTLE, this);
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        // Both arguments are ignored, because OPEN_CASTLE is the only event this listener
        // registers for.
        animator.Play(TetragonConstants.TextConstants.CASTLE_ANIMATION_NAME);
    }
}
