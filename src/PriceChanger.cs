/*
 * Shows the game's price on a TextMeshPro label. Unless price randomizing is configured, Awake
 * disables the StringReplacer and shows either the last retrieved price or a fixed default. From
 * Start until destruction the component listens for PREMIUM_PRICE_RETRIEVED and writes the
 * received string to the label.
 */
using System;
using TMPro;
using UnityEngine;

public class PriceChanger : MonoBehaviour, IGameEventListener
{
    private bool randomizingPrice;

    /// <summary>
    /// Static, so a price retrieved once is shown by every later instance's Awake.
    /// </summary>
    private static string updatedPrice = string.Empty;
    string priceString = string.Empty;

    Enum[] eventsToRegister = new Enum[] { IAPEvent.PREMIUM_PRICE_RETRIEVED };

    private void Awake()
    {
        // Appends the configured price to this GameObject's name.
        name += ScriptableObjectsCache.CONFIG.GamePrice;
        randomizingPrice = ScriptableObjectsCache.CONFIG.randomizePrice;
        if (!randomizingPrice)
        {
            GetComponent<StringReplacer>().enabled = false;
            if (updatedPrice == string.Empty)
            {
                GetComponent<TextMeshProUGUI>().text = "US$ 4.99";
            }
            else
            {
                GetComponent<TextMeshProUGUI>().text = updatedPrice;
            }
        }
    }

    #region Unity API

    void Start()
    {
        Register();
    }

    void OnDestroy()
    {
        Unregister();
    }
    #endregion

    #region IGameEventListener Implementation

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return true;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (gameEvent.IsEquals(IAPEvent.PREMIUM_PRICE_RETRIEVED))
        {
            // The payload is cast to String, so a non-string payload throws InvalidCastException.
            // The label is updated even when randomizing is on.
            updatedPrice = ((String)infoObject);
            GetComponent<TextMeshProUGUI>().text = updatedPrice;
        }
    }
    #endregion
}
