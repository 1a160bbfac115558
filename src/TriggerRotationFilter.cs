/*
 * Passes 2D trigger enter and exit events on only for colliders whose rotation lies within a
 * per-axis tolerance of this object's. objectsInside lets Stay raise Enter when a collider already
 * inside turns into range, and raise Exit when it turns out of range.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerRotationFilter : MonoBehaviour {

	[Header("Setup Fields")]
	[Tooltip("A value of 360 means no filter, while a value of 0 means no tolerance for different rotations.")]
	[SerializeField] private Vector3 rotationToleranceInDegrees = new Vector3(360, 360, 0.5f);

    [Header("Trigger Events")]
    [SerializeField]
    public Collider2DEvent OnTriggerEnter2DEvent = new Collider2DEvent();
    [SerializeField]
    public Collider2DEvent OnTriggerExit2DEvent = new Collider2DEvent();

    /// <summary>
    /// Colliders reported as entered and not yet exited. The Contains checks keep each collider in
    /// the list at most once.
    /// </summary>
    private List<Collider2D> objectsInside = new List<Collider2D>();

	private void OnTriggerEnter2D(Collider2D other){

		var isCompatible = CompareRotation(other.transform);
        if (!isCompatible) {
            return;
        }

        if (!objectsInside.Contains(other)) {
            objectsInside.Add(other);
        }

		OnTriggerEnter2DEvent.Invoke(other);

	}

	private void OnTriggerExit2D(Collider2D other){

		// A collider that leaves while out of range raises no Exit here. If Stay saw it out of
		// range first, Stay already raised that Exit.
		var isCompatible = CompareRotation(other.transform);
        if (!isCompatible)
        {
            return;
        }

        if (objectsInside.Contains(other)) {
            objectsInside.Remove(other);
        } 

		OnTriggerExit2DEvent.Invoke(other);
	}

	private void OnTriggerStay2D(Collider2D other){

		var isCompatible = CompareRotation(other.transform);

        if (isCompatible && !objectsInside.Contains(other)) {
            objectsInside.Add(other);
            OnTriggerEnter2DEvent.Invoke(other);
        } else if (!isCompatible && objectsInside.Contains(other)){
            objectsInside.Remove(other);
            OnTriggerExit2DEvent.Invoke(other);
        }
	}

	protected bool CompareRotation(Transform other){
		var otherRotation = other.transform.eulerAngles;

		// Raw eulerAngles from 0 to 360 are compared without wrap-around. A z of 359.8 against
		// this object's 0 with tolerance 0.5 counts as out of range, while a tolerance of 360
		// passes every angle.
		var withinXrange = !(otherRotation.x > transform.eulerAngles.x + rotationToleranceInDegrees.x || otherRotation.x < transform.eulerAngles.x - rotationToleranceInDegrees.x);
		var withinYrange = !(otherRotation.y > transform.eulerAngles.y + rotationToleranceInDegrees.y || otherRotation.y < transform.eulerAngles.y - rotationToleranceInDegrees.y);
		var withinZrange = !(otherRotation.z > transform.eulerAngles.z + rotationToleranceInDegrees.z || otherRotation.z < transform.eulerAngles.z - rotationToleranceInDegrees.z);

		return withinXrange && withinYrange && withinZrange;
	}
}
