/*
 * Mirrors this button's visibility to mainPanel by polling it every frame. When the panel leaves
 * the hierarchy, the image and clicks are disabled and the first child is hidden; when the panel
 * returns, they come back.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuInfoButton : MonoBehaviour
{
    public GameObject mainPanel;
    bool showing = true;
    bool childState = true;
    void Awake()
    {
        
    }

    void Update()
    {
        if(showing && !mainPanel.activeInHierarchy)
        {
            showing = false;
            GetComponent<Image>().enabled = false;
            GetComponent<Button>().interactable = false;
            if(transform.childCount > 0)
            {
                // The child's own active state is saved before hiding, so restoring puts it back
                // as it was rather than always showing it.
                childState = transform.GetChild(0).gameObject.activeSelf;
                transform.GetChild(0).gameObject.SetActive(false);
            }
               
        }
        else if(!showing && mainPanel.activeInHierarchy)
        {
            showing = true;
            GetComponent<Image>().enabled = true;
            GetComponent<Button>().interactable = true;
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(childState);
            }
        }
    }
}
