/*
 * Base for level objects, with empty overridable start and end hooks.
 */
using UnityEngine;

public class LevelActor : MonoBehaviour   {

	public virtual void BeginLevelAction() {

	}

	public virtual void EndLevelAction() {

	}
}
