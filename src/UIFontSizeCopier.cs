/*
 * Copies the assigned target's TextMeshPro font size onto this object's text once, waiting until
 * the end of the first frame so that any size the target gets during that frame is already in
 * place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class UIFontSizeCopier : MonoBehaviour {

    private TextMeshProUGUI meshPro;

    [SerializeField] private TextMeshProUGUI targetMeshPro;

	void Start ()
    {        
        meshPro = GetComponent<TextMeshProUGUI>();
        StartCoroutine(CopyFontSize());
	}

    IEnumerator CopyFontSize()
    {
        yield return new WaitForEndOfFrame();
        meshPro.fontSize = targetMeshPro.fontSize;
    }


}
