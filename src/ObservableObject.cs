/*
 * Turns a serialized list of GameObjects on or off together, firing the matching UnityEvent before
 * they change, and ignores requests while not interactable unless forced.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ObservableObject : MonoBehaviour {

    [SerializeField]
    private List<GameObject> observables;
    public UnityEvent onEnableObservables, onDisableObservables;

    private bool interactable = true;
    public bool Interactable { get => interactable; set => interactable = value; }

    public void SetObservables(bool value, bool force = false) {
        // A forced call bypasses the Interactable lock.
        if (!interactable && !force) {
            return;
        }

        if (value) {
            onEnableObservables.Invoke();
        } else {
            onDisableObservables.Invoke();
        }
        
        // Each listed object gets the same active state.
        for (int i = 0; i < observables.Count; i++) {
            observables[i].SetActive(value);
        }
    }
}
