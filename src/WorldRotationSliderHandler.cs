/*
 * Forwards drags to a Slider and exposes whether a drag is in progress; MobileInputManager reads
 * BeingDragged to classify every touch as world rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class WorldRotationSliderHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private Slider slider;

    private bool beingDragged = false;

    public bool BeingDragged => beingDragged;

    #region Public Methods

    public void OnDrag(PointerEventData eventData)
    {
        beingDragged = true;
        slider.OnDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        beingDragged = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        beingDragged = false;
    }
    #endregion


    /// <summary>
    /// Clears the flag so it does not stay true if the object is disabled mid-drag.
    /// </summary>
    void OnDisable()
    {
        beingDragged = false;
    }
}
