/*
 * Fires whenAllConnect once every SymbolsDungeon child reports IsConnected. Awake collects the
 * children and registers for CONNECT_SYMBOL. The connections are then recounted each time the
 * object is enabled and on each CONNECT_SYMBOL dispatch.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DungeonLevelControl : MonoBehaviour, IGameEventListener
{
    SymbolsDungeon[] symbols;
    
    [SerializeField] public UnityEvent whenAllConnect;
    
    readonly Enum[] eventsToListen = {SymbolEvents.CONNECT_SYMBOL };

    void Awake()
    {
        symbols = GetComponentsInChildren<SymbolsDungeon>();
        Register();
    }

    void OnEnable()
    {
        CheckConnectedSymbols();
    }

    void OnDestroy()
    {
        Unregister();
    }

    public void OnEvent(Enum gameEvent, object infoObject = null)
    {
        if (SymbolEvents.CONNECT_SYMBOL.IsEquals(gameEvent))
        {
            CheckConnectedSymbols();
        }
    }
    
    public void Register()
    {
        GameEventManager.Instance.RegisterListener(eventsToListen, this);
    }

    public void Unregister()
    {
        GameEventManager.Unregister(eventsToListen, this);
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
        
        // With 3 children of which 3 are connected, 3 >= 3 passes. An empty symbols array also
        // passes, since 0 >= 0.
        if (connectState >= symbols.Length)
        {
            if (whenAllConnect != null)
            {
                whenAllConnect.Invoke();
                // Clearing the reference makes the UnityEvent fire only once; later full counts
                // skip the Invoke but still log.
                whenAllConnect = null;
            }
            Debug.Log("AllConnected");
        }
    }

    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }
}
