/*
 * Drives a full-screen death sequence from game events, using PotaTween fades. On PLAYER_DEATH it
 * turns on a white overlay and fades its alpha in quickly. When that fade completes, it shows the
 * logo and tweens the overlay from white to black. On PLAYER_WAKE_UP it slides the text, fades
 * jerry out and shows blackFade. On RESET_LEVEL it fades the overlay away and then hides the logo.
 * Update copies the render texture of the ModelRenderer tagged Player, once FindPlayerSprite has
 * found one, onto luciosRender.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeathScreen : MonoBehaviour, IGameEventListener
{
    [SerializeField] private GameObject content;
    [SerializeField] private Transform camera;
    [SerializeField] private RawImage luciosRender;
    [SerializeField] private GameObject jerry;
    [SerializeField] private GameObject text;
    [SerializeField] private GameObject blackFade;
    [SerializeField] private GameObject ground;
    [SerializeField] private GameObject whiteScreen;
    [SerializeField] private GameObject tetragonLogo;

    /// <summary>
    /// Every overlay phase shares this one tween: each phase calls Clear and then sets its own
    /// duration and channel, so a new phase takes over the tween from the previous one.
    /// </summary>
    private PotaTween whiteScreenPotaTween;
    /// <summary>
    /// Stays null until FindPlayerSprite finds a renderer tagged Player, and Update copies nothing
    /// while it is null.
    /// </summary>
    private ModelRenderer luciosModelRender;
    private PotaTween fadeJerry;
    private PotaTween fadeText;

    public void Start()
    {
        whiteScreenPotaTween = PotaTween.Create(whiteScreen);
        // The fade-out tweens exist from the start, so PLAYER_WAKE_UP can close the screen even
        // when OpenDeathScreen has not run.
        fadeJerry = PotaTween.Create(jerry);
        fadeText = PotaTween.Create(text);
    }

    public bool IsListening()
    {
        // The listener reports itself as listening only while this object and all its parents are
        // active.
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(System.Enum gameEvent, object sender = null)
    {
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_DEATH))
        {
            // The overlay is activated before the tween starts, so the alpha ramp runs on a
            // visible object.
            whiteScreen.SetActive(true);
            WhiteScreenFadeIn();
        }
        if (EnumUtils.IsEquals(gameEvent, PlayerEvent.PLAYER_WAKE_UP))
        {
            CloseDeathScreen();
        }
        if (EnumUtils.IsEquals(gameEvent, SceneEvent.RESET_LEVEL))
        {
            WhiteScreenFadeOut();
        }
    }

    private IEnumerator ActivateWhiteScreen()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so this delay, like the 0.5 s one below,
        // holds even when the game is slowed or paused.
        yield return new WaitForSecondsRealtime(0.15f);
        whiteScreen.SetActive(true);
    }

    private IEnumerator DeactivateWhiteScreen()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        whiteScreen.SetActive(false);
    }


    /// <summary>
    /// Called from OnEnable, so it runs again each time the object is re-enabled, while Unregister
    /// runs only from OnDestroy.
    /// </summary>
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(PlayerEvent.PLAYER_DEATH, this);
        GameEventManager.Instance.RegisterListener(PlayerEvent.PLAYER_WAKE_UP, this);
        GameEventManager.Instance.RegisterListener(SceneEvent.RESET_LEVEL, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(PlayerEvent.PLAYER_DEATH, this);
        GameEventManager.Unregister(PlayerEvent.PLAYER_WAKE_UP, this);
        GameEventManager.Unregister(SceneEvent.RESET_LEVEL, this);
    }

    void OpenDeathScreen()
    {
        // Counter-rotates the render by the camera's roll so the image stays level on screen: a
        // camera at z = 30 degrees gives the render -30.
        luciosRender.transform.localRotation = Quaternion.Euler(0, 0, -camera.localRotation.eulerAngles.z);

        content.GetComponent<Image>().color = Color.black;

        FindPlayerSprite();
        // The content object appears 0.2 s after this flash, in WaitFlashApex.
        SceneRenderEventDispatcher.DispatchFlashEvent();
        // Recreates the tweens created in Start, so each opening configures fresh tween objects.
        fadeJerry = PotaTween.Create(jerry);
        fadeText = PotaTween.Create(text);

        jerry.SetActive(true);
        text.SetActive(true);
        ground.SetActive(true);
        luciosRender.gameObject.SetActive(true);

        fadeText.Clear();
        // Resets the text to its local origin so the later Y slide from 0 to 100 starts from a
        // known place.
        fadeText.transform.localPosition = Vector3.zero;
        fadeText.SetDuration(2.0f);
        fadeText.Play();

        fadeJerry.Clear();
        fadeJerry.SetAlpha(0, 1, "_Color");
        fadeJerry.SetDuration(0.5f);
        fadeJerry.Play();

        StartCoroutine(WaitFlashApex(0.2f));
    }
    void CloseDeathScreen()
    {
        // SendMessage calls any method named Stop on jerry's components, and with its default
        // options Unity reports an error when none exists.
        jerry.SendMessage("Stop");

        fadeText.Clear();
        fadeText.SetPosition(TweenAxis.Y, 0, 100, true, false);
        fadeText.SetDuration(2.0f);
        fadeText.Play();

        fadeJerry.Clear();
        fadeJerry.SetAlpha(1, 0, "_Color");
        fadeJerry.SetDuration(0.5f);
        // Jerry is deactivated only after the 0.5 s fade ends, through OnFadeComplete, so the fade
        // stays visible.
        fadeJerry.Play(OnFadeComplete);

        blackFade.SetActive(true);
    }
    void OnFadeComplete()
    {
        jerry.SetActive(false);
    }
    IEnumerator WaitFlashApex(float delay)
    {
        // Scaled time, unlike the realtime waits above, so a zero timeScale holds the content
        // hidden.
        yield return new WaitForSeconds(delay);
        content.SetActive(true);
    }
    public void FindPlayerSprite()
    {
        // If several renderers are tagged Player, the last one in the returned order wins; if none
        // is, the previous reference is kept.
        var renderers = FindObjectsOfType<ModelRenderer>();
        foreach (var render in renderers)
        {
            if (render.tag == "Player")
            {
                Debug.Log("FindRenderer");
                this.luciosModelRender = render;
            }
        }

    }
    public void Update()
    {
        if (luciosModelRender != null)
        {
            // Copied every frame, so a change of the model camera's target texture shows up
            // without another search.
            luciosRender.texture = luciosModelRender.modelCamera.targetTexture;
        }

    }
    void OnEnable()
    {
        Register();
    }
    void OnDestroy()
    {
        Unregister();
    }

    void WhiteScreenFadeIn()
    {
        whiteScreenPotaTween.Clear();
        whiteScreenPotaTween.SetDuration(0.075f);
        whiteScreenPotaTween.SetAlpha(0f, 1f, "_Color");
        // Chains the phases: the 0.075 s alpha ramp hands over to the 0.6 s color tween when it
        // completes.
        whiteScreenPotaTween.Play(() => { WhiteScreenFadeToWhite(); });
    }

    void WhiteScreenFadeToWhite()
    {
        tetragonLogo.SetActive(true);

        whiteScreenPotaTween.Clear();
        whiteScreenPotaTween.SetDuration(0.6f);
        // Both colors have alpha 1, so the overlay stays opaque while it goes from white to black.
        whiteScreenPotaTween.SetColor(Color.white, Color.black, "_Color");
        whiteScreenPotaTween.Play();
    }

    void WhiteScreenFadeOut()
    {
        whiteScreenPotaTween.Clear();
        whiteScreenPotaTween.SetDuration(2f);
        whiteScreenPotaTween.SetEaseEquation(Ease.Equation.SmoothStep);
        whiteScreenPotaTween.SetAlpha(1f, 0f, "_Color");
        whiteScreenPotaTween.Play(() =>
        {
            // Only the logo is hidden here; the overlay object stays active at zero alpha.
            tetragonLogo.SetActive(false);
        });
    }
}
