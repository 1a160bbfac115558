/*
 * Drives a tower's heat visuals. Awake keeps one element child based on the ambient, destroys the
 * other, and stops the one it keeps. OnWarmUp fades sprite alpha to 1 over one second with quad-in
 * easing while playing the element particles, then chains into OnBurning, an endless yoyo flicker
 * between 1 and 0.9. OnCoolDown plays this object's own particle system and fades alpha from its
 * current value to 0.
 */
using UnityEngine;

public class TowerSteam : MonoBehaviour
{
	PotaTween fadeInOutTween;
	ParticleSystem particleSystem;
	ParticleSystem elementParticleSystem;

	void Awake()
	{
		fadeInOutTween = PotaTween.Create(gameObject);
		
		particleSystem = GetComponent<ParticleSystem>();

		// NIGHT_FOREST needs both Fire and Poison children. Other ambients need Fire but tolerate
		// a missing Poison.
		if(ScriptableObjectsCache.CONFIG.ambient == Ambient.NIGHT_FOREST)
		{
			Destroy(transform.Find("Fire").gameObject);
			elementParticleSystem = transform.Find("Poison").GetComponent<ParticleSystem>();
		}else
		{
			var poison = transform.Find("Poison");
			if(poison != null)
			Destroy(poison.gameObject);
			elementParticleSystem = transform.Find("Fire").GetComponent<ParticleSystem>();
		}

		elementParticleSystem.Stop();
		var main = elementParticleSystem.main;
		// Turning off playOnAwake keeps the element particles idle until OnWarmUp plays them.
		main.playOnAwake = false;

	}

	public void OnWarmUp()
	{
		fadeInOutTween.Stop();
        fadeInOutTween.Clear();
		// Starting from the first child sprite's current alpha lets a warm-up interrupt a
		// cool-down without a jump.
		fadeInOutTween.SetAlpha(GetComponentInChildren<SpriteRenderer>().color.a,1,"_Color");
		fadeInOutTween.SetDuration(1);
		fadeInOutTween.SetEaseEquation(Ease.Equation.QUADIN);
		fadeInOutTween.Play(OnBurning);
		elementParticleSystem.Play();
	}

	public void OnBurning()
	{
		fadeInOutTween.Stop();
        fadeInOutTween.Clear();
		fadeInOutTween.SetAlpha(1,0.9f,"_Color");
		fadeInOutTween.SetLoop(LoopType.YOYO);
		fadeInOutTween.SetDelay(0.1f);
		// The flicker period falls between 0.55 and 0.85 seconds.
		fadeInOutTween.SetDuration(0.7f + Random.Range(-0.15f,0.15f));
		fadeInOutTween.Play();
	}

	public void OnCoolDown()
	{
		particleSystem.Play();
		fadeInOutTween.Stop();
        fadeInOutTween.Clear();
		fadeInOutTween.SetAlpha(GetComponentInChildren<SpriteRenderer>().color.a,0,"_Color");
		fadeInOutTween.SetDuration(1);
		fadeInOutTween.Play();
	}
}
