/*
 * Moves one serialized feedback object to a 2D position clamped to a square of ±7.5 per axis, and
 * shows or hides it, toggling activation only when its state differs.
 */
using UnityEngine;

public class DeathFeedback : MonoBehaviour
{
    [SerializeField]
    private GameObject feedback;

    public void ShowFeedback(Vector2 position)
    {
        LimitPositionInGrid(ref position);
        feedback.transform.position = position;
        if (!feedback.activeInHierarchy)
        {
            feedback.SetActive(true);
        }
    }

    public void LimitPositionInGrid(ref Vector2 position)
    {
        // Each axis is clamped on its own; for example (9, -3) becomes (7.5, -3).
        float limit = 7.5f;
        if(position.x > limit)
            position.x = limit;
        else if(position.x < -limit)
            position.x = -limit;
        if(position.y > limit)
            position.y = limit;
        else if(position.y < -limit)
            position.y = -limit;
    }

    public void HideFeedback()
    {
        if (feedback.activeInHierarchy)
        {
            feedback.SetActive(false);
        }
    }
}
