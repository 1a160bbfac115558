/*
 * Drives a pause menu with two views, the default pause view and the options view, tracked in
 * pauseMenuState. Enabling the menu always resets it to the default view, refreshes the level
 * texts and plays the click sound. The back button either raises ContinueGame or returns from
 * options to the pause view. The back-to-menu button raises BackToMenu, after a half-second white
 * fade when a white panel is assigned. Each navigation method plays the shared menu click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;

public class UIPauseMenuOption : MonoBehaviour
{
    [Header("Scene Manager Reference")]
    [SerializeField] private SceneLoadManager sceneManager;

    [Header("Texts to be Set Manualy")]
    [SerializeField] private TextMeshProUGUI levelNameText;
    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private TextMeshProUGUI ambientNameText;
    [Header("Animators")]
    [SerializeField] private Animator titleAnimator;
    [SerializeField] private Animator pauseAnimator;
    [SerializeField] private Animator optionsAnimator;
    [SerializeField] private Animator backButtonAnimator;
    [SerializeField] private Animator optionButtonAnimator; 

    [Header("On Back Button Pressed Events")]
    public UnityEvent BackToMenu;
    public UnityEvent ContinueGame;

    [Header("Other References")]
    [SerializeField] private GameObject levelProgressPanel;

    [Header("Transition Scene Objects")]
    [SerializeField] private GameObject whitePanel;



    private PauseMenuState pauseMenuState;

    private void OnEnable()
    {
        pauseMenuState = PauseMenuState.DEFAULT;

        optionsAnimator.gameObject.SetActive(false);
        // The DEFAULT state's objects come back too, in case the menu was closed in OPTIONS.
        titleAnimator.gameObject.SetActive(true);
        pauseAnimator.gameObject.SetActive(true);
        optionButtonAnimator.gameObject.SetActive(true);
        backButtonAnimator.gameObject.SetActive(true);
        levelProgressPanel.SetActive(true);

        // Only these three animators get the OnEnable state; the option button and the level panel
        // are just shown.
        titleAnimator.Play("OnEnable");
        pauseAnimator.Play("OnEnable");
        backButtonAnimator.Play("OnEnable");

        SetMenuTexts();
        ClickButtonMenu();
    }

    public void SetMenuTexts()
    {
        string gameModeName = sceneManager.GetCurrentSceneName();
        // The leading <br> tag puts the scene name on a new line inside the TextMeshPro text.
        gameModeName = gameModeName.Insert(0, "<br>");

        string levelNumber = sceneManager.GetCurrentLevelRoman();
        levelNameText.text = gameModeName;
        levelNumberText.text = levelNumber;
        // The ambient label is looked up in the string table under a key built from AMBIENT_ and
        // the current ambient's prefix.
        ambientNameText.text = StringTable.GetText("AMBIENT_" + AmbientsDataUtils.AMBIENTS_PREFIX[sceneManager.Ambient]);
    }

    public void OnBackButtonPressed()
    {
        ClickButtonMenu();
        // In OPTIONS, back returns to the pause view instead of leaving the menu.
        switch (pauseMenuState)
        {
            case PauseMenuState.DEFAULT: ContinueGame.Invoke();
                break;
            case PauseMenuState.OPTIONS: ChangeToPause();
                break;
        }
    }

    public void OnBackToMenuPressed()
    {
        ClickButtonMenu();
        if (whitePanel)
        {
            whitePanel.SetActive(true);
            // Invoke runs on scaled time, so the time scale is set to 1 first; with time stopped,
            // GoToMenu would never be called. The fade and the delay both last 0.5 seconds, so the
            // menu event fires once the fade's set duration has passed.
            Time.timeScale = 1;
            PotaTween whiteFade = PotaTween.Create(whitePanel);
            whiteFade.SetAlpha(0, 1);
            whiteFade.SetDuration(0.5f);
            whiteFade.Play();
            Invoke("GoToMenu", 0.5f);
        }
        else
        {
            GoToMenu();
        }
    }

    private void GoToMenu()
    {
        Debug.Log("GoToMenu");
        BackToMenu.Invoke();
    }

    public void ChangeToOptions()
    {
        pauseMenuState = PauseMenuState.OPTIONS;

        // The options view hides the title, the pause object, both buttons and the level panel,
        // leaving the options object as the only one of these shown.
        titleAnimator.gameObject.SetActive(false);
        pauseAnimator.gameObject.SetActive(false);

        optionsAnimator.gameObject.SetActive(true);
        optionButtonAnimator.gameObject.SetActive(false);
        backButtonAnimator.gameObject.SetActive(false);
        levelProgressPanel.SetActive(false);

        ClickButtonMenu();
    }

    public void ChangeToPause()
    {
        pauseMenuState = PauseMenuState.DEFAULT;

        titleAnimator.gameObject.SetActive(true);
        pauseAnimator.gameObject.SetActive(true);
        optionButtonAnimator.gameObject.SetActive(true);
        backButtonAnimator.gameObject.SetActive(true);

        optionsAnimator.gameObject.SetActive(false);
        levelProgressPanel.SetActive(true);

        // Unlike OnEnable, the back button is animated through its ToPause trigger, and the texts
        // are refreshed again.
        backButtonAnimator.SetTrigger("ToPause");
        SetMenuTexts();

        ClickButtonMenu();
        Debug.Log(" HRE " + sceneManager.GetCurrentLevelIndex());
    }

    public void ClickButtonMenu()
    {
        AudioManager.Instance.PlaySoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.MENU_BUTTON_CLICK]);
    }
}
