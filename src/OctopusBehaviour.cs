/*
 * When its ITriggerActor trigger fires, sets the octopus Animator's Open trigger, shakes the
 * screen and counts the opening. SetupPlayToFall moves the player sprite into the background
 * sorting and invokes onOctopusEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class OctopusBehaviour : MonoBehaviour, ITriggerActor
{
    [SerializeField] GameObject octopusReference;
    [SerializeField] SpriteRenderer playerModelRenderer;
    [SerializeField] public UnityEvent onOctopusEvents;
    int openTimeCount;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnTriggerAction()
    {
        octopusReference.GetComponent<Animator>().SetTrigger("Open");
        SceneRenderEventDispatcher.DispatchShakeEvent(1.5f, 2f);
        openTimeCount++;
    }

    public void SetupPlayToFall()
    {
        // Sorting layer BG_Near at order 11 places the player sprite within the background draw
        // order.
        playerModelRenderer.sortingLayerName = "BG_Near";
        playerModelRenderer.sortingOrder = 11;
        onOctopusEvents.Invoke();
    }
}
