/*
 * Handles dragging a tower. Each MOVE_START_TOWER input moves the referenced tower toward a point
 * through the tower manager. MOVE_FINISH_TOWER stops the player's power, releases the tower and
 * returns to idle. Both tower commands carry an object[] in argument[1]: for a move it holds a
 * Vector2 first and the TowerBehaviour second, and for a release it holds the TowerBehaviour
 * first.
 */
using System;
using UnityEngine;

public class GameTowerMovingState<T>: TetragonState<T>, IGameEventListener where T : IGame
{
    private Enum[] eventsToRegister = new Enum[]{GameEvent.ENTER_PAUSE, GameEvent.WAIT_FOR_ANY_INPUT};

    public override void OnEnter(T t)
    {
        base.OnEnter(t);
        Register();
    }

    public override void OnFixedUpdate() {}

    public override void OnExit()
    {
        Unregister();
    }

    public override void OnInputEvent(object[] argument, bool fakeInput = false)
    {

        var command = (InputCommand)argument[0];
        switch(command)
        {
            case InputCommand.MOVE_START_TOWER:
                
                var towerReference = (TowerBehaviour)((object[])argument[1])[1];
                    
                // Each move command is checked against CanMoveTower; a refused move is dropped and
                // the state stays.
                if(!target.CanMoveTower())break;
            

                // Towers tagged TriggerTower are never moved by a drag.
                if(towerReference.CompareTag("TriggerTower"))
                {
                    break;
                }
                else
                {
                    target.GetTowerManagerReference().MoveTowerDefault((Vector2)((object[])argument[1])[0], towerReference);
                }
                break;
            case InputCommand.MOVE_FINISH_TOWER:

                // Power stops before the tower is released and before the switch to idle.
                target.GetPlayerReference().OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.STOP_POWER));

                target.GetTowerManagerReference().OnReleaseTower((TowerBehaviour)((object[])argument[1])[0]);
                OnChangeState(new GameIdleState<T>());
                break;
            case InputCommand.ON_PAUSE:
                OnChangeState(new GamePauseState<T>(typeof(GameTowerMovingState<T>)));
                GameEventManager.Instance.DispatchEvent(InputEvent.ON_PAUSE, null);
                break;
        }
    }
    

    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    public bool IsListening()
    {
        return target.GetIslistening();
    }
    
    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, GameEvent.WAIT_FOR_ANY_INPUT))
        {
            OnChangeState(new GameWaitingForAnyInputState<T>());
        }
    }
}
