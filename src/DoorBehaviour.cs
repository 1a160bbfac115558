/*
 * Opens a two-part door once when triggered. The halves and lockers get an "Open" animator
 * trigger, and the camera optionally zooms to the door. After 1.5 s the halves tween apart
 * vertically, the collider is disabled, a sound plays and the zoom is reset. The open flag turns
 * any repeat trigger into a no-op.
 */
using System.Collections;
using UnityEngine;
using TetragonConstants;

public class DoorBehaviour : MonoBehaviour, ITriggerActor
{
    [Header("Self References")]

    [SerializeField]
    GameObject spritesParentBottom;
    [SerializeField]
    GameObject spritesParentTop;

    [Header("Lockers")]
    [SerializeField]
    GameObject lockerBottom;
    [SerializeField]
    GameObject lockerTop;

    [Header("Action Fields")]
    [SerializeField]
    bool open;

    PotaTween potaTweenBottom;
    PotaTween potaTweenTop;

    [SerializeField]
    bool zoomCamera = true;

    [Tooltip("In Blocks")]
    [SerializeField]
    int doorSize = 2;


    #region Unity Methods

    void Start()
    {
        potaTweenBottom = PotaTween.Create(spritesParentBottom);
        potaTweenTop = PotaTween.Create(spritesParentTop);
    }

    #endregion

    #region Public Methods

    public void OnTriggerAction()
    {
        if(open)
        {
            return;
        }

        // Runs before OpenDoor sets open, so each tween moves from the closed position to the open
        // one.
        PotaTweenSetup(potaTweenBottom, -1);
        PotaTweenSetup(potaTweenTop, 1);

        spritesParentBottom.GetComponent<Animator>().SetTrigger("Open");
        lockerBottom.GetComponent<Animator>().SetTrigger("Open");

        spritesParentTop.GetComponent<Animator>().SetTrigger("Open");
        lockerTop.GetComponent<Animator>().SetTrigger("Open");

        if (zoomCamera)
        {
            SceneRenderEventDispatcher.DispatchFocusEvent(1.3f, transform.position);
        }

        StartCoroutine(OpenDoor());
    }

    #endregion

    #region Private Methods

    IEnumerator OpenDoor()
    {
        // Set before the wait, so a second trigger during the 1.5 s delay returns early.
        open = true;

        yield return new WaitForSeconds(1.5f);

        potaTweenBottom.Play();
        potaTweenTop.Play();
        SetCollider(!open);

        AudioManager.Instance.PlaySoundEffect(FMODEventsPath.eventPaths[SoundEffectName.DOOR_OPEN], false);

        if (zoomCamera)
        {
            SceneRenderEventDispatcher.DispatchFocusEvent(1, transform.position);
        }
    }

    void PotaTweenSetup(PotaTween potaTween, int direction)
    {
        var startValve = direction > 0 ? Vector2.up : Vector2.zero;
        // With doorSize 2, the top half moves from (0,1) to (0,2) and the bottom half from (0,0)
        // to (0,-1), each over 1 s after a 0.5 s delay.
        var endValve = direction > 0 ? new Vector2(0, 1 + (doorSize / 2f)) : new Vector2(0, -doorSize / 2f);

        var startingPostion = open ? endValve : startValve;
        var endPosition = open ? startValve : endValve;

        potaTween.Clear();
        potaTween.SetPosition(startingPostion, endPosition, true, false);
        potaTween.SetDuration(0.5f * doorSize);
        potaTween.SetDelay(0.5f);
        potaTween.SetEaseEquation(Ease.Equation.LINEAR);
    }

    void SetCollider(bool value)
    {
        if (GetComponent<Collider2D>() != null)
        {
            GetComponent<Collider2D>().enabled = value;
        }
    }

    #endregion
}
