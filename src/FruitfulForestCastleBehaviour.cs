/*
 * Opens the castle gate once all child SymbolCastle components report connected, and runs a timed
 * highlight sequence over those symbols. Awake registers for CONNECT_SYMBOL, gathers the child
 * symbols and creates the PotaTween. Each CONNECT_SYMBOL then recounts the connections until the
 * gate is open. OpenGateRoutine freezes every SymbolCastle in the scene, disables input on the
 * towers, turns off the fixed rotation and plays the gate cinematic.
 * StartSymbolsHighlightAnimation lights each symbol pair in turn, then invokes
 * symbolsAnimationFinished.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;

public class FruitfulForestCastleBehaviour : LevelActor, IGameEventListener
{
    [SerializeField] private PlayableDirector openGateCinematic;
    [SerializeField] private TowerBehaviour[] symbolTowers;
    public UnityEvent symbolsAnimationFinished;

    private SymbolCastle[] symbols;
    
    private int activeSymbolCount = 0;
    private PotaTween potaTween;

    /// <summary>
    /// Set by OpenGateRoutine and never cleared here, so after the gate opens, CONNECT_SYMBOL no
    /// longer triggers a recount.
    /// </summary>
    private bool gateOpen = false;

    /// <summary>
    /// Seconds each symbol stays highlighted; it also spaces the highlight start times.
    /// </summary>
    private float symbolAnimationIndividualDuration = 1f;
    

    private Enum[] eventsToRegister = {SymbolEvents.CONNECT_SYMBOL};
    
    private void Awake()
    {
        Register();

        symbols = GetComponentsInChildren<SymbolCastle>();
        potaTween = PotaTween.Create(gameObject);
    }

    public override void BeginLevelAction()
    {
    }

    void OnDestroy()
    {
        Unregister();
    }

    public void LoadNextAmbient()
    {
        GameEventManager.Instance.DispatchEvent(GameEvent.LOAD_NEXT_AMBIENT);
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (SymbolEvents.CONNECT_SYMBOL.IsEquals(gameEvent))
        {
            if (!gateOpen)
            {
                CheckConnectedSymbols();
            }
        }
    }

    private void CheckConnectedSymbols()
    {
        int connectState = 0;

        for (int i = 0; i < symbols.Length; i++)
        {
            if (symbols[i].IsConnected)
            {
                connectState += 1;
            }
        }

        // An empty symbols array also passes this check, because 0 >= 0.
        if (connectState >= symbols.Length)
        {
            OpenGateRoutine();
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

    public void OpenGateRoutine()
    {
        gateOpen = true;

        // FindObjectsOfType returns the active SymbolCastle objects in the whole scene, not only
        // this castle's children, so all of them stop rechecking their connections.
        SymbolCastle[] symbolCastles = GameObject.FindObjectsOfType<SymbolCastle>();
        foreach (var symbolCastle in symbolCastles)
        {
            symbolCastle.gateOpen = true;
        }

        for (int i = 0; i < symbolTowers.Length; i++)
        {
            symbolTowers[i].InputEnabled = false;
        }
        
        // Requires a FixedRotationBehaviour on this same GameObject; without one, GetComponent
        // returns null and this line throws before the cinematic plays.
        GetComponent<FixedRotationBehaviour>().activeBehaviour = false;
        openGateCinematic.Play();
    }

    public void StartSymbolsHighlightAnimation()
    {
        // Clearing the earlier tween state and timed callbacks stops a repeated call from stacking
        // a second set of Select and Deselect callbacks.
        potaTween.Clear();
        potaTween.RemoveAllTimedCallbacks();
        // With 4 symbols, the duration is 4 * 1 + 0.1 = 4.1 s, so the last Deselect at 4 s fires
        // before the completion callback.
        potaTween.SetDuration(symbols.Length * symbolAnimationIndividualDuration + 0.1f);
        
        for (int i = 0; i < symbols.Length; i++)
        {
            // A C# for-loop variable is shared across iterations, so the lambdas need this copy;
            // with i they would all read symbols.Length and index out of range. The time arguments
            // use i directly because they are evaluated immediately.
            var i_persistent = i;
            potaTween.TimedCallback(() => {
                // Select on a SymbolCastle also lights its matchSymbol; Deselect turns both glows
                // off and clears that symbol's connected flag.
                symbols[i_persistent].Select();
            }, i * symbolAnimationIndividualDuration);
            
            potaTween.TimedCallback(() => {
                symbols[i_persistent].Deselect();
            }, (i+1) * symbolAnimationIndividualDuration);
        }
        
        potaTween.Play(()=> {
            symbolsAnimationFinished.Invoke();
        });
    }
}
