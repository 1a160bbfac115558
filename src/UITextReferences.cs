/*
 * Holds an item's text fields and lock overlay. It keeps a copy of each text string and toggles
 * the texts against the lock image and label.
 */
using MathResources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UITextReferences : MonoBehaviour {

    [Header("Level Info Fields")]
    [SerializeField] private TextMeshProUGUI[] textReferences = null;

    private string[] texts;

    [Header("Locked Level Fields")]
    [SerializeField] private Image lockedImage = null;
    [SerializeField] private TextMeshProUGUI lockedText = null;
    private bool neverShowLockedItem = false;

    private void Awake()
    {
        texts = new string[textReferences.Length];
    }

    public string GetText(int index)
    {
        return texts[index];
    }

    /// <summary>
    /// Stores the string in the cache and also renames the text's GameObject to it.
    /// </summary>
    public void SetText(int index, string text)
    {
        textReferences[index].text = text;
        texts[index] = text;
        textReferences[index].name = text;
    }

    public int GetTextsLenght()
    {
        return texts.Length;
    }

    /// <summary>
    /// Normally the lock image and label show when value is false and the texts show when it is
    /// true. Once SetNeverShowLockedItem has been called and the save is not premium, all of them
    /// are hidden regardless of value.
    /// </summary>
    public void SetUnlockedItems(bool value)
    {
        lockedImage.enabled = !value;
        lockedText.enabled = !value;

        if (neverShowLockedItem && !ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion())
        {
            lockedImage.enabled = false;
            lockedText.enabled = false;

            for (int i = 0; i < textReferences.Length; i++)
            {
                textReferences[i].enabled = false;
            }
        }

        else
        {
            for (int i = 0; i < textReferences.Length; i++)
            {
                textReferences[i].enabled = value;
            }
        }
        
        
    }

    public void SetNeverShowLockedItem()
    {
        neverShowLockedItem = true;
    }
}
