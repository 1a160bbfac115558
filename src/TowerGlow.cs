/*
 * Fades one shared alpha across a set of sprite renderers. OnSelectTower fades from the first
 * renderer's alpha to 1 and then chains into OnGlow, a yoyo pulse between 1 and 0.7.
 * OnDeselectTower fades to 0. Every tween calls OnTweenUpdate, which copies the tween's current
 * float into each renderer's alpha. InitializePotaTween must run first: until it does, the other
 * methods return early.
 */
using UnityEngine;

public class TowerGlow : MonoBehaviour
{
	PotaTween fadeInOutTween;
	SpriteRenderer[] tileRenderers;

	/// <summary>
	/// An empty glows array leaves every other method a no-op, because each one checks for
	/// renderers before touching the tween.
	/// </summary>
	public void InitializePotaTween(TowerGlow[] glows)
	{
		fadeInOutTween = PotaTween.Create(gameObject);

		tileRenderers = new SpriteRenderer[glows.Length];
    	for (int i = 0; i < glows.Length; i++)
		{
			tileRenderers[i] = glows[i].GetComponent<SpriteRenderer>();
		}
	}

	public void OnSelectTower()
	{
    	if(tileRenderers == null || tileRenderers.Length <= 0)
			return;

		fadeInOutTween.Stop();
		fadeInOutTween.Clear();
		fadeInOutTween.UpdateCallback(OnTweenUpdate);
		fadeInOutTween.SetFloat(tileRenderers[0].color.a,1);
		fadeInOutTween.SetDuration(0.5f);
		fadeInOutTween.Play(OnGlow);
	}

	public void OnGlow()
	{
    	if(tileRenderers == null || tileRenderers.Length <= 0)
			return;

		fadeInOutTween.Stop();
		fadeInOutTween.Clear();
		fadeInOutTween.SetFloat(1,0.7f);
		fadeInOutTween.SetLoop(LoopType.YOYO);
		fadeInOutTween.SetDelay(0.1f);
		fadeInOutTween.UpdateCallback(OnTweenUpdate);
		// The period falls between 0.55 and 0.85 seconds.
		fadeInOutTween.SetDuration(0.7f + Random.Range(-0.15f,0.15f));
		fadeInOutTween.Play();
	}

	public void OnDeselectTower()
	{
    	if(tileRenderers == null || tileRenderers.Length <= 0)
			return;

		fadeInOutTween.Stop();
		fadeInOutTween.Clear();
		fadeInOutTween.SetFloat(tileRenderers[0].color.a,0);
		fadeInOutTween.UpdateCallback(OnTweenUpdate);
		fadeInOutTween.SetDuration(0.5f);
		fadeInOutTween.Play();
	}

	void OnTweenUpdate()
	{
		// No null check is needed here: only methods that passed the renderer check register this
		// callback.
		for (int i = 0; i < tileRenderers.Length; i++)
		{
			var a = tileRenderers[i].color;
			a.a = fadeInOutTween.Float.Value;
			tileRenderers[i].color = a;
		}
	}
}
