/// <summary>
/// A listening check, then a transition start and a panel fade-out for each of four menu sections.
/// </summary>
public interface IMenu
{
    bool IsListening();



    void StartToNewGameTransition();

    void StartToLevelSelectionTransition();

    void StartToOptionsTransition();

    void StartToCreditsTransition();



    void PanelFadeOutNewGame();

    void PanelFadeOutLevelSelection();

    void PanelFadeOutOptions();

    void PanelFadeOutCredits();
}
