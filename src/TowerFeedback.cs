/*
 * Shows the selection visuals for one tower. SelectTower moves this object onto the tower, sizes
 * the trail from the tower's movement size, places the limit marker and fades alpha in from 0.
 * While towerTarget is set, Update keeps mask and selection half a unit along the tower's up
 * vector and eases the trail behind it. DeselectTower fades out and hands TurnOffFeedback to the
 * tween, which clears towerTarget and deactivates the object. SelectTower relies on the tween
 * created in Awake.
 */
using UnityEngine;

public class TowerFeedback : MonoBehaviour
{
	// ---------------------------------------------
	// Name： TowerFeedback.cs

	// Desc： Apenas faz feedback em si, na hora de selecionar a torre,
	//        se tem alguma torre selecionada ou não. Nesta classe, vai
	//        ter uma mascara na torre, um efeito de ciclo, a seta
	//        dizendo o destino da torre e etc...
	// ---------------------------------------------

	[SerializeField]
	private GameObject selection;
	[SerializeField]
	private GameObject mask;
	[SerializeField]
	private GameObject trail;
	[SerializeField]
	private GameObject limit;
	[SerializeField]
	private GameObject glow;

	private TowerBehaviour towerTarget;
	private PotaTween fadeInOutTween;
	private SymbolCastle symbolCastle;

	void Awake()
	{
		fadeInOutTween = PotaTween.Create(gameObject);
	}

	//Se note neste método existe uma declaração de símbolo de um festejo

	public void SelectTower(TowerBehaviour tower)
	{
		symbolCastle = tower.GetComponentInChildren<SymbolCastle>();
		if(symbolCastle)
		{
			symbolCastle.Select();//Ao selecionar uma torre um símbolo festeja
		}

		// Stopping first lets a new selection interrupt a running fade-out, with alpha restarting
		// at 0.
		fadeInOutTween.Stop();
		fadeInOutTween.SetAlpha(0, 1, "_Color");
		fadeInOutTween.SetDuration(0.5f);
		towerTarget = tower;

		transform.rotation = tower.transform.rotation;

		transform.position = towerTarget.transform.position; 

		// The trail's y scale is half the tower's MovementSize, e.g. 4 gives 2, and Update reuses
		// that scale as the length of the segment it clamps the trail to.
		float movementDelta = tower.MovementSize * 0.5f;
		Vector3 trailScale = trail.transform.localScale;
		trailScale.y = movementDelta;
		trail.transform.localScale = trailScale;
		trail.transform.position = towerTarget.transform.position; 
		mask.transform.position = towerTarget.transform.position; 
		// Puts the limit MaxMovementDelta + 0.5 units from InitialPosition along the tower's up,
		// e.g. delta 3 with up (0,1) lands 3.5 units above it.
		float a = tower.MaxMovementDelta + 0.5f;
		limit.transform.position = tower.InitialPosition + Vector2.Scale(tower.transform.up,new Vector2(a,a));

		fadeInOutTween.Play();
	}

	public void DeselectTower()
	{
		fadeInOutTween.Stop();
		// Fading out from the selection sprite's current alpha avoids a jump when deselecting
		// during the fade-in.
		fadeInOutTween.SetAlpha(selection.GetComponent<SpriteRenderer>().color.a,0,"_Color");
		fadeInOutTween.SetDuration(0.5f);
		fadeInOutTween.Play(TurnOffFeedback);

		//Ao deselecionar uma torre o símbolo não festeja mais
		if(symbolCastle)
		{
			symbolCastle = null;
		}
	}

	void TurnOffFeedback()
	{
		towerTarget = null;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if(towerTarget)
		{
			Vector2 pos = towerTarget.transform.position;
			mask.transform.position = pos + (Vector2)towerTarget.transform.up * 0.5f;
			selection.transform.position = pos + (Vector2)towerTarget.transform.up * 0.5f;

			// A factor of deltaTime * 0.5 moves the trail only a small fraction per frame, so it
			// lags behind the tower.
			Vector2 trailPos = Vector2.Lerp(trail.transform.position,pos,Time.deltaTime * 0.5f);
			// Clamping to the box between a and pos keeps the trail behind the tower, e.g. pos
			// (2,5), up (0,1), scale 2 gives a (2,3), so x stays 2 and y stays within 3 to 5.
			Vector2 a = pos - (Vector2)towerTarget.transform.up * trail.transform.localScale.y;
			Vector2 b = pos;
			float minX = Mathf.Min(a.x,b.x);
			float maxX = Mathf.Max(a.x,b.x);
			float minY = Mathf.Min(a.y,b.y);
			float maxY = Mathf.Max(a.y,b.y);
			trailPos.x = Mathf.Clamp(trailPos.x,minX,maxX);
			trailPos.y = Mathf.Clamp(trailPos.y,minY,maxY);
			
			trail.transform.position = trailPos;
		}
	}
}
