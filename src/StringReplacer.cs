using TMPro;
using UnityEngine;

/// <summary>
/// Replaces the label's text with the string table entry named after the GameObject. PriceChanger
/// appends the price to the name first, and disables this when the price comes from the store.
/// </summary>
public class StringReplacer : MonoBehaviour
{
    private void Start()
    {
        TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();
        if (label != null)
        {
            label.text = StringTable.GetText(name);
        }
    }
}
