/// <summary>
/// Gives other code the player, tower manager and focused object, an input command filter set
/// through params, world rotation by direction and steps, delayed and black-bar callbacks, the skip
/// button, and checks on moving towers and climbing.
/// </summary>
public interface IGame
{
    PlayerController GetPlayerReference();
    TowerManager GetTowerManagerReference();
    IFocusableObject GetFocusableObjectReference();    
    InputCommand[] GetFilter();
    void SetFilter(params InputCommand[] filter);

    void UpdateWorldRotation(Direction direction, int steps);

    void PlayTimedCallback(float delay, System.Action callback);

    void SetObservableObjects(bool value);

    bool GetIslistening();

    void ShowCinematicBlackBars(System.Action callback);

    void HideCinematicBlackBars(System.Action callback);

    void ShowSkipButton();

    void HideSkipButton();

    bool CanMoveTower();

    bool CanClimbPlayer();

    bool GameStarted();
}
