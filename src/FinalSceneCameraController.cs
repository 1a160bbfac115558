/*
 * Plays the Animator's Portrait state on its object at Start.
 */
using UnityEngine;
public class FinalSceneCameraController : MonoBehaviour
{
    public void Start()
    {
        GetComponent<Animator>().Play("Portrait");
    }
}
