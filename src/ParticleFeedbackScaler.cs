/*
 * At start, scales this object up 380-fold when the game runs in portrait mode.
 */
using UnityEngine;

public class ParticleFeedbackScaler : MonoBehaviour {

    private float scaleFactor = 380f;

	// Use this for initialization
	void Start () {

		if (GameManager.IS_PORTRAIT_MODE)
        {
            this.transform.localScale *= scaleFactor;
        }
	}

}
