/*
 * Rotates this object about z with a PotaTween created in Start. SetAnimationParameters sets the
 * duration, ease and target angle from the current rotation, and PlayAnimation restarts the tween
 * if it is already running.
 */
using UnityEngine;

public class TweenRemoteAnimatedObject : MonoBehaviour {

    private PotaTween potaTween;

    [SerializeField] private bool inverseAnimation;

    private float rotationPerTile = 60;
    private float animationDirection = 1.0f;

    void Start () {
        potaTween = PotaTween.Create(this.gameObject, PotaTween.TweenTypeID.TWEEN_ROTATE);
    }

    void Update () {
		
	}

    public void StopAnimation()
    {
        potaTween.Stop();
    }

    public void PlayAnimation()
    {
        if(potaTween.IsPlaying)
        {
            potaTween.Reset();
        }
       
        potaTween.Play();
    }

    public virtual void SetAnimationParameters(float duration, Ease.Equation ease, float distance)
    {
        float inversed = (inverseAnimation ? -1 : 1) * animationDirection;

        potaTween.SetDuration(duration);
        potaTween.SetEaseEquation(ease);
        // The target is the current angles plus 60° per unit of distance, signed by
        // inverseAnimation and animationDirection. Distance 2 with inverse set and direction 1
        // turns z by -120°.
        potaTween.SetRotation(this.transform.eulerAngles, this.transform.eulerAngles + new Vector3(0, 0, rotationPerTile) * distance * inversed, false, false);
    }

    public void SetAnimationDirection(float value)
    {
        animationDirection = value;
    }
}
