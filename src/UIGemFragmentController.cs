/*
 * Animates the HUD response to a collected gem fragment. On COLLECT_GEM the fragment flies toward
 * the icon while shrinking and fading. Its finish callback fades the HUD in, and the callback
 * passed to Play grows the count text. When the text has grown, the count refreshes and the text
 * shrinks back. The shrink's end fades the HUD out and starts a tween that resets the fragment.
 * The tweens are built once in Awake and chained through these callbacks.
 */
using System;
using UnityEngine;

using TMPro;

public class UIGemFragmentController : MonoBehaviour, IGameEventListener
{
    private const float FADE_TIME = 0.5f;
    private const float MAX_SCALE_TEXT = 1.2f;

    private const float TIME_SHOWING_FRAGMENT = 0.1f;

    private const float FRAGMENT_TRANSITION_TIME = 0.1f;
    private const float TIME_SHOWING_HUD = 1.0f;

    private const float ICON_ALPHA = 0.65f;

    [SerializeField] private GameConfigurationObject gameConfiguration;
    [SerializeField] private SaveObject save;

    [Space(5)]
    [SerializeField] private GameObject HUD;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private GameObject gemFragmentIcon;
    [SerializeField] private GameObject gemFragment;

    private PotaTween growText;
    private PotaTween shrinkText;

    private PotaTween showHUD;
    private PotaTween hideHUD;

    private PotaTween gemFragmentTween;
    private PotaTween hideGemFragmentTween;

    private Vector3 initialFragmentPosition;

    private void Awake()
    {
        // The count is set on wake so it is correct before any collection.
        text.text = GetGemFragmentCountString();
        growText = PotaTween.Create(text.gameObject, 1);
        growText.SetScale(Vector3.one, MAX_SCALE_TEXT * Vector3.one);
        growText.SetDuration(FADE_TIME);
        growText.AddFinishCallback
        (
            (GameObject go) =>
            {
                // Updating at full scale makes the new number appear while the text is enlarged.
                CountCollectGem();
            }
        );

        shrinkText = PotaTween.Create(text.gameObject, 2);
        shrinkText.SetScale(MAX_SCALE_TEXT * Vector3.one, Vector3.one);
        shrinkText.SetDuration(FADE_TIME);
        // The one-second delay keeps the enlarged count visible before it shrinks, and hideHUD
        // waits another second before fading.
        shrinkText.SetDelay(1);
        shrinkText.AddFinishCallback
        (
            (GameObject go) =>
            {
                hideHUD.Play();
            }
        );

        shrinkText.AddFinishCallback(ConfigHideFragmentTween);

        showHUD = PotaTween.Create(HUD.gameObject, 1);
        showHUD.SetAlpha(0, 1, "_Color");
        showHUD.SetDuration(FADE_TIME);

        hideHUD = PotaTween.Create(HUD.gameObject, 2);
        hideHUD.SetAlpha(1, 0, "_Color");
        hideHUD.SetDelay(1);
        hideHUD.SetDuration(FADE_TIME);

        gemFragmentTween = PotaTween.Create(gemFragment, 1);
        gemFragmentTween.AddFinishCallback
        (
            (GameObject gameObj) =>
            {
                showHUD.Play();
            }
        );

        Register();
    }

    void Start()
    {
        // Stored once so ResetFragmentPosition returns the fragment to the same start after every
        // flight.
        initialFragmentPosition = gemFragment.transform.position;
    }

    private void CountCollectGem()
    {
        text.text = GetGemFragmentCountString();
        shrinkText.Play();
    }

    void OnDestroy()
    {
        Unregister();
    }

    private string GetGemFragmentCountString()
    {
        // Collected fragments over the configured total: 3 collected out of 12 gives "3/12".
        return ScriptableObjectsCache.SAVE.saveStructure.GetCollectedGemFragments().Length + "/" + gameConfiguration.totalGems;
    }

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(LevelEvent.COLLECT_GEM, this);	
    }

    public void Unregister()
    {
        GameEventManager.Unregister(LevelEvent.COLLECT_GEM, this);
    }

    public bool IsListening()
    {
        return true;
    }

    private void ResetFragmentPosition()
    {
        gemFragment.transform.position = initialFragmentPosition;
        gemFragment.transform.localScale = new Vector3(1, 1, 1);

        // The fragment stays hidden until OnEvent activates it for the next collection.
        gemFragment.SetActive(false);
    }

    private void ConfigHideFragmentTween(GameObject gameObject)
    {
        // A new tween is built on each shrink finish. It waits one second, lasts FADE_TIME and
        // passes ResetFragmentPosition as its callback.
        hideGemFragmentTween = PotaTween.Create(gemFragment, 40);
        hideGemFragmentTween.SetDuration(FADE_TIME);
        hideGemFragmentTween.SetDelay(1);
        hideGemFragmentTween.Play(ResetFragmentPosition);
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        // The endpoints are read on every event, so the flight follows the current positions:
        // scale goes from 1 to 0.4 and alpha from 1 to ICON_ALPHA.
        gemFragmentTween.SetPosition(gemFragment.transform.position,gemFragmentIcon.transform.position);
        gemFragmentTween.SetScale(Vector3.one,new Vector3(0.4f,0.4f,0.4f));
        gemFragmentTween.SetAlpha(1, ICON_ALPHA, "_Color");
        gemFragmentTween.SetDelay(TIME_SHOWING_FRAGMENT);
        // The finish callbacks are dropped first, so each flight shows the HUD once.
        gemFragmentTween.AddFinishCallback(null);
        gemFragmentTween.AddFinishCallback((GameObject gameObj) => { showHUD.Play(); });
        gemFragmentTween.SetDuration(FRAGMENT_TRANSITION_TIME);
        // The fragment must be activated here because ResetFragmentPosition deactivated it after
        // the last flight.
        gemFragmentTween.gameObject.SetActive(true);
        gemFragmentTween.Play( () => { growText.Play();});
    }

}
