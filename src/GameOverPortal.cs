using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Portal that fades to black and then loads the game-over scene.
/// </summary>
public class GameOverPortal : PortalBehavior
{
    private Action callback;

    // Called when the black screen is showed
    private void OnBlackScreenShowing ()
    {
        SceneManager.LoadScene(SceneNames.GAME_OVER);
    }

    /// <summary>
    /// Hook called when the player enters the portal.
    /// </summary>
    public override void OnPortalEnter ()
    {
        // The callback is kept in a field so the same delegate instance goes with the event. It
        // loads the scene only after the black screen is shown.
        callback = OnBlackScreenShowing;
        GameEventManager.Instance.DispatchEvent(UIEvent.SHOW_BLACK_SCREEN, callback);
    }
}
