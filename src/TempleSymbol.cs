/*
 * Holds a symbol's type and swaps its SpriteRenderer sprite between selected, deselected and
 * matched images; the gate manager reads the type to find matches.
 */
using UnityEngine;

public class TempleSymbol : MonoBehaviour
{
    [SerializeField]
    private TempleSymbolType symbolType;
    [SerializeField]
    private Sprite selectedSprite;
    [SerializeField]
    private Sprite deselectedSprite;
    [SerializeField]
    private Sprite matchSprite;

    public TempleSymbolType GetSymbolType()
    {
        return symbolType;
    }

    public void OnSelect()
    {
        // GetComponent runs on each call, so the object needs a SpriteRenderer.
        GetComponent<SpriteRenderer>().sprite = selectedSprite;
    }

    public void OnDeselect()
    {
        GetComponent<SpriteRenderer>().sprite = deselectedSprite;
    }

    public void OnMatch()
    {
        GetComponent<SpriteRenderer>().sprite = matchSprite;
    }
}
