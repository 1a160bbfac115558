/*
 * Spins the object about its local z axis at speed degrees per second.
 */
using UnityEngine;

public class UIRotatableElement : MonoBehaviour
{
    [SerializeField] private float speed;


    private void Update(){
        transform.Rotate(Vector3.forward, speed * Time.deltaTime);

    }
}
