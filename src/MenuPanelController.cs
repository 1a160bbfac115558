/*
 * Fades a menu panel's children in when the panel is enabled and out when it is disabled, by
 * tweening the alpha of every Image and TextMeshProUGUI beneath it over half a second. After the
 * fade-in time, OnFinishFadeIn is raised for any listeners set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuPanelController : MonoBehaviour
{
    public UnityEvent OnFinishFadeIn;

    PotaTween potaTween;

    void Awake()
    {
        // Awake runs before the first OnEnable, so this tween exists when OnEnable uses it.
        potaTween = PotaTween.Create(gameObject, 0);
    }

    void OnEnable()
    {
        SetAlpha(0.01f, 1);
        potaTween.Stop();
        potaTween.Clear();
        potaTween.SetDuration(0.5f);
        // After Clear only the duration is set on this tween, so it acts as a 0.5 s timer that
        // matches the children's fades.
        potaTween.Play(()=>{
            OnFinishFadeIn.Invoke();
        });
    }

    private void OnDisable()
    {
        SetAlpha(1, 0.01f);
    }

    public void SetAlpha(float from, float to)
    {
        List<Image> imageList = new List<Image>();
        // The true argument includes inactive children, so elements switched off now still get
        // their alpha set.
        imageList.AddRange(GetComponentsInChildren<Image>(true));
        for (int i = 0; i < imageList.Count; i++)
        {
            PotaTween newPotaTween = PotaTween.Create(imageList[i].gameObject, 4);
            // Fully transparent children are skipped, so they stay hidden instead of being faded
            // up to full alpha.
            if (imageList[i].color.a == 0)
            {
                continue;
            }
            newPotaTween.Stop();
            newPotaTween.Clear();
            newPotaTween.SetAlpha(from, to, "_Color");
            newPotaTween.SetDuration(0.5f);
            newPotaTween.PersistOnDisable = true;
            newPotaTween.Play();
        }
        List<TMPro.TextMeshProUGUI> textList = new List<TMPro.TextMeshProUGUI>();
        textList.AddRange(GetComponentsInChildren<TMPro.TextMeshProUGUI>(true));
        for (int i = 0; i < textList.Count; i++)
        {
            PotaTween newPotaTween = PotaTween.Create(textList[i].gameObject, 4);
            if (textList[i].color.a == 0)
            {
                continue;
            }
            newPotaTween.Stop();
            newPotaTween.Clear();
            newPotaTween.SetAlpha(from, to, "_Color");
            newPotaTween.SetDuration(0.5f);
            newPotaTween.Play();
        }
    }
}
