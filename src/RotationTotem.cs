/*
 * An interactable totem that announces READY_TO_ROTATE while focused, passing its button usage and
 * whether it turns 180°. Its glow plays when the world direction matches the orientation taken
 * from its own z-rotation, and reverses otherwise. The static last-interacted field is shared by
 * all totems. When the rotation matrix update arrives, the breakable totem that was interacted
 * with last breaks once, loses its collider and fades its glow.
 */
using UnityEngine;

[RequireComponent(typeof(WorldOrientationTrigger))]
public class RotationTotem : TriggerObject
{
    [Header("Set the Glow Color")]
    [SerializeField]
    Color glowColor;

    [Header("Define if it's a 180 totem")]
    [Tooltip("false: rotates 90 degrees; true: rotates 180 degrees;")]
    [SerializeField]
    bool rotate180;

    [Header("Breakable Totem Fields")]
    [SerializeField]
    bool breakableTotem;
    [Tooltip("May be left empty if it isn't a breakable totem")]
    [SerializeField]
    Animator breakableAnimator;

    WorldOrientationTrigger orientationTrigger;
    PotaTween glowTween;

    bool readyToRotate;
    bool broken;
    /// <summary>
    /// Starts true so a matrix update arriving before any interaction cannot break the totem.
    /// </summary>
    bool processedInteraction = true;
    public static RotationTotem lastInteractedInstance = null;

    // Unity Methods -------------------------------------------------------

    void Awake()
    {
        Transform glowTransform = transform.Find("Glow");
        if(glowTransform != null)
        {
            glowTween = glowTransform.GetComponent<PotaTween>();
            glowTween.PersistOnDisable = true;
        }

        // Subscribes to the base event list, which includes the WORLD_ROTATION_MATRIX_UPDATED
        // event handled below.
        Register();

        orientationTrigger = GetComponent<WorldOrientationTrigger>();
        // Runtime listeners are cleared before adding, so each handler is attached only once.
        orientationTrigger.onOrientationEnter.RemoveAllListeners();
        orientationTrigger.onOrientationExit.RemoveAllListeners();
        orientationTrigger.onOrientationEnter.AddListener(OnOrientationEnter);
        orientationTrigger.onOrientationExit.AddListener(OnOrientationExit);

        var angleZ = transform.rotation.eulerAngles.z;
        // Rounding snaps the facing vector to an axis: z 0 gives (0,-1) and z 90 gives (1,0).
        var glowDirection = new Vector2(Mathf.Round(Mathf.Sin(angleZ * Mathf.Deg2Rad)), Mathf.Round(-Mathf.Cos(angleZ * Mathf.Deg2Rad)));

        orientationTrigger.Orientation = DirectionOperations.VectorToDirection(glowDirection);

        if (glowTween != null && DirectionOperations.WorldDirection().Equals(orientationTrigger.Orientation))
        {
            glowTween.Play();
        }
        else if (glowTween != null)
        {
            glowTween.Reverse();
        }

        // GetComponentsInChildren includes this object, so every tweened sprite here or below gets
        // glowColor.
        foreach(PotaTween tween in transform.GetComponentsInChildren<PotaTween>())
        {
            SpriteRenderer renderer = tween.GetComponent<SpriteRenderer>();
            if( renderer != null)
            {
                renderer.color = glowColor;
            }
        }
    }

    void OnDestroy()
    {
        Unregister();
        if(lastInteractedInstance == this)
        {
            lastInteractedInstance = null;
        }
    }

    // Buttons -------------------------------------------------------------

    public override void ButtonReleased(object argument)
    {
    }

    // Events Methods ------------------------------------------------------

    public override void OnEvent(System.Enum gameEvent, object sender = null)
    {
        // The base class tracks focus readiness and idle state first; the checks below also
        // require hasFocus.
        base.OnEvent(gameEvent, sender);

        if (gameEvent.IsEquals(PlayerEvent.READY_TO_INTERACT) && hasFocus)
        {
            readyToRotate = true;

            // The payload is object[] { the valid-button array, rotate180 }.
            GameEventManager.Instance.DispatchEvent(RotationEvent.READY_TO_ROTATE, new object[] { ButtonUsage(), rotate180 });

            lastInteractedInstance = this;
            // Marks an interaction as pending, which the next matrix update consumes.
            processedInteraction = false;
        }
        else if (gameEvent.IsEquals(PlayerEvent.UNREADY_TO_INTERACT) && hasFocus)
        {
            readyToRotate = false;

            GameEventManager.Instance.DispatchEvent(RotationEvent.UNREADY_TO_ROTATE, null);
        }

        if (gameEvent.IsEquals(RotationEvent.WORLD_ROTATION_MATRIX_UPDATED))
        {
            if(!breakableTotem)
            {
                return;
            }

            if(!processedInteraction)
            {
                // Only the totem interacted with last breaks. Clearing the pending flag makes the
                // break happen once.
                if(lastInteractedInstance == this)
                {
                    breakableAnimator.SetTrigger("Break");
                    GetComponent<Collider2D>().enabled = false;
                    processedInteraction = true;
                    // After this, the glow handlers return early, so orientation changes no longer
                    // affect the faded glow.
                    broken = true;

                    GlowFadeOut();
                }
            }
        }
    }

    /// <summary>
    /// Re-syncs the glow with the current world direction, the same test Awake applies.
    /// </summary>
    public void ActiveGlow()
    {
        if (glowTween == null || broken)
        {
            return;
        }

        if (DirectionOperations.WorldDirection().Equals(orientationTrigger.Orientation))
        {
            glowTween.Play();
        }
        else
        {
            glowTween.Reverse();
        }
    }

    public void OnOrientationEnter()
    {
        if (glowTween == null || broken)
        {
            return;
        }

        glowTween.Play();
    }

    public void OnOrientationExit()
    {
        if (glowTween == null || broken)
        {
            return;
        }

        glowTween.Reverse();
    }

    void GlowFadeOut()
    {
        PotaTween[] potaTweens = GetComponentsInChildren<PotaTween>();

        for(int i = 0; i < potaTweens.Length; i++)
        {
            var currentFromColor = potaTweens[i].Color.From;
            potaTweens[i].Clear();
            // Each child tween restarts from its current From color and fades to transparent black
            // over 0.5 s on the _Color property.
            potaTweens[i].SetColor(currentFromColor, new Color(0, 0, 0, 0), "_Color");
            potaTweens[i].SetDuration(0.5f);
            potaTweens[i].Play();
        }
    }
}
