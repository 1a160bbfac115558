/*
 * Trigger zone that remembers the last TempleSymbol collider to enter it and clears it when one
 * leaves. It raises select or unselect events that the gate manager listens to, and the manager
 * turns its match particle on or off.
 */
using UnityEngine;
using UnityEngine.Events;

public class TempleSymbolDetector : MonoBehaviour
{
    public UnityEvent OnSymbolSelected;
    public UnityEvent OnSymbolUnselected;

    public ParticleSystem matchParticle;

    [SerializeField]
    private TempleSymbol currentSymbol;

    public TempleSymbol CurrentSymbol
    {
        get { return currentSymbol; }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        TempleSymbol templeSymbol = other.GetComponent<TempleSymbol>();

        if (templeSymbol != null)
        {
            currentSymbol = templeSymbol;
            templeSymbol.OnSelect();
            OnSymbolSelected.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        TempleSymbol templeSymbol = other.GetComponent<TempleSymbol>();

        if (templeSymbol != null)
        {
            // The slot is cleared whichever symbol left, so if two symbols overlap the zone, the
            // exit of either one empties it.
            currentSymbol = null;
            templeSymbol.OnDeselect();
            OnSymbolUnselected.Invoke();
        }
    }

    public void MatchSymbol()
    {
        matchParticle.gameObject.SetActive(true);
    }

    public void UnMatchSymbol()
    {
        matchParticle.gameObject.SetActive(false);
    }
}
