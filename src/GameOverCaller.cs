/*
 * Requests the black screen through SHOW_BLACK_SCREEN and passes a callback that loads the
 * game-over scene once the screen is showing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverCaller : MonoBehaviour
{
    private System.Action callback;

    public void GameOver()
    {
        callback = OnBlackScreenShowing;

        GameEventManager.Instance.DispatchEvent(UIEvent.SHOW_BLACK_SCREEN, callback);
    }

    private void OnBlackScreenShowing()
    {
        SceneManager.LoadScene(SceneNames.GAME_OVER);
    }
}
