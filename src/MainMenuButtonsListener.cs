/*
 * Menu button handlers. Each one dispatches a single main-menu event with a null payload through
 * GameEventManager, then plays the click sound effect. LevelSelectionController answers the
 * new-game event by calling PreDisable on its three displays; the other events are only sent here.
 */
using UnityEngine;

public class MainMenuButtonsListener : MonoBehaviour
{
    public void ChangeToNewGamePanel()
    {
        GameEventManager.Instance.DispatchEvent(MainMenuEvent.CHANGE_TO_NEWGAME, null);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void ChangeToLevelSelectionPanel()
    {
        GameEventManager.Instance.DispatchEvent(MainMenuEvent.CHANGE_TO_LEVELSELECTION, null);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void ChangeToOptionsPanel()
    {
        GameEventManager.Instance.DispatchEvent(MainMenuEvent.CHANGE_TO_OPTIONS, null);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }

    public void ChangeToCreditsPanel()
    {
        GameEventManager.Instance.DispatchEvent(MainMenuEvent.CHANGE_TO_CREDITS, null);
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }
}
