/*
 * When its level action begins, runs the base action, then fires OnSuperJumpAlreadyEnabled if the
 * cached config has superJump set.
 */
using UnityEngine;
using UnityEngine.Events;

public class SuperJumpController : LevelActor
{
    public UnityEvent OnSuperJumpAlreadyEnabled;
    
    public override void BeginLevelAction()
    {           
       base.BeginLevelAction();
        
       if(ScriptableObjectsCache.CONFIG.superJump)
       {
            OnSuperJumpAlreadyEnabled.Invoke();
       }
    }
}
