/*
 * Shows an ambient name as two upper-cased lines and tints both texts and every linework image
 * with one colour; LevelSelectionController supplies the name and the colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenuAmbientLetteringController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI topText;
    [SerializeField] TextMeshProUGUI bottomText;
    [SerializeField] Image[] linework;
    public void SetAmbientName(string ambientName)
    {
        // Needs at least two space-separated words: "Dark Wood" becomes DARK above WOOD, and any
        // further words are dropped.
        string[] splitted = ambientName.Split(' ');
        topText.text = splitted[0].ToUpper();
        bottomText.text = splitted[1].ToUpper();
    }

    public void Deactivate()
    {
        Debug.Log("Deactivate called");
    }

    public void SetColor(Color newColor)
    {
        topText.color = newColor;
        bottomText.color = newColor;
        for (int i = 0; i < linework.Length; i++)
        {
            linework[i].color = newColor;
        }
    }
}
