/*
 * Controls the main menu's side panels and purchase UI: the buy-game and game-info panels, the
 * demo or bought-game banner, and whether new-game or level-selection buttons are shown. Start
 * builds the initial layout from the save and may open a one-off screen requested through the
 * configuration's initialScreenType. A completed purchase arrives as an IAPEvent through
 * GameEventManager. It triggers the same refresh as UnlockFullGame: close the side panels and
 * update the banner.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using Text = UnityEngine.UI.Text;


public class MainMenuPanelController : MonoBehaviour, IGameEventListener
{
    [SerializeField] private GameObject demoPanel;
    [SerializeField] private GameObject boughtGamePanel;
    
    [SerializeField] private MainMenuSidePanel buyGamePanelAnimator;
    [SerializeField] private MainMenuSidePanel gameInfoPanelAnimator;
    [SerializeField] private MainMenuSidePanel sorryPanel;

    [SerializeField] private AmbientUnlockedPanelController ambientUnlockedPanel;

    [SerializeField] private TweenAlphaBehaviour creditButton;
    [SerializeField] private GameObject infoButton;
    [SerializeField] private GameObject screenRotateButton;
    [SerializeField] private Button closeBuyGameTouchArea;

    [SerializeField] private Button[] newGameButtons;
    [SerializeField] private Button[] levelSelectionButtons;

    private SaveObject save;
    /// <summary>
    /// Only purchase completion is listened for; Register and Unregister both use this same array,
    /// so the two calls stay matched.
    /// </summary>
    private Enum[] eventsToRegister = new Enum[] {
        IAPEvent.PURCHASE_COMPLETED
    };

    void Start() {        
        save = ScriptableObjectsCache.SAVE;

        // The close touch area is on exactly while a side panel is open: ShowBuyGamePanel and
        // ShowInfoGamePanel switch it on, HideSidePanel switches it off.
        closeBuyGameTouchArea.gameObject.SetActive(false);

		// Non-premium players see the game-info panel each time this component starts.
		if (!save.saveStructure.GetPremiumVersion()) {
			ShowInfoGamePanel();
		}
		
		ShowLevelSelectionButton(save.saveStructure.GetPlayedIntro());	
		ActivateCorrectPanel();

        // BUY_GAME and AMBIENT_UNLOCKED are consumed here: once their screen is shown the value is
        // reset to NEW_GAME, so that screen opens once rather than on every later start.
        if (ScriptableObjectsCache.CONFIG.initialScreenType == MainMenuScreenType.BUY_GAME) {
            ShowBuyGamePanel();
            ScriptableObjectsCache.CONFIG.initialScreenType = MainMenuScreenType.NEW_GAME;
        } else if (ScriptableObjectsCache.CONFIG.initialScreenType == MainMenuScreenType.AMBIENT_UNLOCKED) {
            ambientUnlockedPanel.gameObject.SetActive(true);
            ambientUnlockedPanel.UpdateTexts();
            ScriptableObjectsCache.CONFIG.initialScreenType = MainMenuScreenType.NEW_GAME;
        }

        Register();
    }

    private void OnDestroy() {
        Unregister();
    }

    /// <summary>
    /// A true value hides every new-game button and shows every level-selection button; false does
    /// the reverse, so the two sets are never visible together.
    /// </summary>
    private void ShowLevelSelectionButton(bool show) {
		foreach (var button in newGameButtons) {
			button.gameObject.SetActive(!show);
		}
		foreach (var button in levelSelectionButtons) {
			button.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Marks the intro as played, swaps to the level-selection buttons and writes the save, so
	/// later starts show those buttons too.
	/// </summary>
	public void PlayIntro() {
        Debug.Log("Play intro");
		ShowLevelSelectionButton(show: true);
		save.SetPlayedIntro();
        ScriptableObjectsCache.SAVE.SaveDataToMemory();
	}

    #region SideButtonsMethods
    private void ShowSideButtons() {
        creditButton.Show();
        infoButton.SetActive(true);
        screenRotateButton.SetActive(true);
    }

    private void HideSideButtons() {
        creditButton.Hide();
        infoButton.SetActive(false);
        screenRotateButton.SetActive(false);
    }
    #endregion

    #region BuyGameMethods
    public void StartPremiumPurchase() {
		GameEventManager.Instance.DispatchEvent(IAPEvent.PURCHASE_START, null);
		// The (int) cast drops any fraction of the price, so a gamePrice of 2.99 is logged as
		// Price_2.
		AnalyticsManager.Instance.DispatchCustomDesignEvent(new string[] {
			AnalyticsNames.MAIN_MENU, AnalyticsNames.BUY_GAME_BUTTON, "Price_" + (int)ScriptableObjectsCache.CONFIG.gamePrice
		});
    }

    public void ShowBuyGamePanel() {
        buyGamePanelAnimator.Show(0.3f);
        sorryPanel.Hide();
        gameInfoPanelAnimator.Hide();
        HideSideButtons();
        closeBuyGameTouchArea.gameObject.SetActive(true);

		AnalyticsManager.Instance.DispatchCustomDesignEvent(new string[] {
			AnalyticsNames.MAIN_MENU, AnalyticsNames.BUY_GAME_SCREEN
		});
    }

    public void ShowInfoGamePanel() {
        sorryPanel.Hide();
        buyGamePanelAnimator.Hide();
        gameInfoPanelAnimator.Show();
        HideSideButtons();
        closeBuyGameTouchArea.gameObject.SetActive(true);        
    }

    /// <summary>
    /// Also called from UnlockFullGame and on purchase completion, so the CLOSE_BUY_GAME_SCREEN
    /// analytics event is sent in those cases too.
    /// </summary>
    public void HideSidePanel() {
        buyGamePanelAnimator.Hide();
        gameInfoPanelAnimator.Hide();
		sorryPanel.Hide();
        ShowSideButtons();
        closeBuyGameTouchArea.gameObject.SetActive(false);

		AnalyticsManager.Instance.DispatchCustomDesignEvent(new string[] {
			AnalyticsNames.MAIN_MENU, AnalyticsNames.CLOSE_BUY_GAME_SCREEN, "Price_" + (int)ScriptableObjectsCache.CONFIG.gamePrice
		});
    }

    #endregion

    /// <summary>
    /// Reads the premium flag from the save on every call, so the banner matches whatever the save
    /// holds at that moment; the two panels are always in opposite states.
    /// </summary>
    void ActivateCorrectPanel() {
		// Activar o desactivar banner de juego comprado
		save = ScriptableObjectsCache.SAVE;
		demoPanel.SetActive(!save.saveStructure.GetPremiumVersion());
		boughtGamePanel.SetActive(save.saveStructure.GetPremiumVersion());
	}

    public void RegisterUser() {
    }

    /// <summary>
    /// Sets premium and unlocks everything on the save object, then refreshes the UI the same way a
    /// completed purchase does.
    /// </summary>
    public void UnlockFullGame() {
        save.SetPremium();

        save.UnlockAll();

        HideSidePanel();
		ActivateCorrectPanel();
	}

    public void Register() {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister() {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening() {
        return this.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Premium is not set here; ActivateCorrectPanel shows whatever premium flag the save already
    /// holds.
    /// </summary>
    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(IAPEvent.PURCHASE_COMPLETED)) {
            HideSidePanel();
            ActivateCorrectPanel();
        }
    }
}
