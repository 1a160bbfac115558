/*
 * Drives a looping proximity ambience from 2D trigger contacts. Entering starts the loop, staying
 * updates its DISTANCE parameter, and leaving or disabling stops it. The parameter falls from 1 at
 * this object's position to 0 at the edge of its BoxCollider2D, or of its CircleCollider2D if no
 * box is present. StopSound silences the loop and turns playback off for this instance.
 */
using UnityEngine;

public class JerryProximityAudioPlayer : MonoBehaviour
{
    [SerializeField] private AmbienceName ambienceName = AmbienceName.JERRY_GHOST_PROXIMITY;

    private bool soundEnabled = true;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (soundEnabled)
        {
            // Only the start is gated by soundEnabled; exit and OnDisable stop the loop either
            // way.
            AudioManager.Instance.PlayLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[ambienceName], false);
            UpdateParameter(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
    }
    
    void OnTriggerStay2D(Collider2D other)
    {
        UpdateParameter(other);
    }

    public void UpdateParameter(Collider2D other)
    {
        if (!soundEnabled)
        {
            return;
        }

        // When both colliders are present, the box is used; when neither is present, no parameter
        // is set.
        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
        CircleCollider2D circleCollider = GetComponent<CircleCollider2D>();
        if (boxCollider != null)
        {
            // The reach is half the box diagonal. For size (4,3) the diagonal is 5 and the reach
            // is 2.5, so a distance of 1 gives 1 - 1/2.5 = 0.6, and anything past 2.5 clamps to 0.
            float param = Mathf.Clamp01(1f - (((Vector2) transform.position - (Vector2) other.transform.position).magnitude / ((boxCollider.size.magnitude / 2f))));
            AudioManager.Instance.SetSoundParameter(AudioParameterType.DISTANCE, param, TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
        }
        else if (circleCollider != null)
        {
            // For radius 2, a distance of 0.5 gives 1 - 0.25 = 0.75.
            float param = Mathf.Clamp01(1f - (((Vector2) transform.position - (Vector2) other.transform.position).magnitude / circleCollider.radius));
            AudioManager.Instance.SetSoundParameter(AudioParameterType.DISTANCE, param, TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
        }
    }

    void OnDisable()
    {
        AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
    }

    public void StopSound()
    {
        AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
        AudioManager.Instance.SetSoundParameter(AudioParameterType.DISTANCE, 0f, TetragonConstants.FMODEventsPath.eventPaths[ambienceName]);
        // Nothing in this class sets soundEnabled back to true, so later trigger entries stay
        // silent.
        soundEnabled = false;
    }
}
