using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Extends pointer functions to add support for
/// swiping left and right
/// </summary>
public class UISwipable : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Maximum time for a touch gesture in seconds to be considered a swipe
    /// </summary>
    public const float swipeTolerance = 0.7f;

    /// <summary>
    /// The distance in pixels the touch must travel to be recognized as a swipe
    /// </summary>
    public const float swipeMinDistance = 20;

    public UnityEvent SwipeLeft;
    public UnityEvent SwipeRight;
    public UnityEvent PointerClick;

    private bool dragging = false;
    private Vector2 dragStartPosition;
    private DateTime dragStartTime;

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragStartPosition = eventData.pressPosition;
        dragStartTime = DateTime.Now;
        dragging = true;
    }

    /// <summary>
    /// A swipe must take at most 0.7 seconds and travel at least 20 pixels along the swipe axis.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        float timeDifference = (float)(DateTime.Now - dragStartTime).TotalSeconds;
        if (timeDifference > swipeTolerance)
        {
            return;
        }

        Vector2 dragEndPosition = eventData.position;
        Vector2 travel = dragEndPosition - dragStartPosition;

        // In portrait mode an upward drag counts as a left swipe, since the axis is rotated.
        float deltaX = MainMenuManager.PORTRAIT_MODE ? -travel.y : travel.x;
        if (Mathf.Abs(deltaX) < swipeMinDistance)
        {
            return;
        }

        if (deltaX > 0)
        {
            SwipeRight.Invoke();
        }
        else
        {
            SwipeLeft.Invoke();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A drag still in progress suppresses the click event.
        if (!dragging)
        {
            PointerClick.Invoke();
        }
    }
}
