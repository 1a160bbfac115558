/*
 * Shows the error panel with the title, message and button texts that the previous state stored on
 * the manager, then waits for the panel's button events. Entering registers for the retry, proceed
 * and finished-sending events and saves data. Leaving hides the panel and unregisters.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class ContentUpdateErrorState<T> : TetragonState<T>, IGameEventListener where T : IContentUpdate
{
    private System.Enum[] eventsToRegister  = new System.Enum[] {ContentUpdateEvent.ON_RETRY_CONNECTION, ContentUpdateEvent.ON_PROCEED_TO_GAME, ContentUpdateEvent.ON_FINISHED_SENDING_REQUESTS };

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.SetErrorPanel(true);

        Register();

        ScriptableObjectsCache.SAVE.SaveDataToMemory();
    }

    public override void OnFixedUpdate()
    {

    }

    public override void OnExit()
    {
        base.OnExit();

        target.SetErrorPanel(false);

        Unregister();
    }

    #region Registration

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
        return target.IsListening();
    }
    public void OnEvent(System.Enum gameEvent, object infoObject = null)
    {
        if (EnumUtils.IsEquals(gameEvent, ContentUpdateEvent.ON_RETRY_CONNECTION))
        {
            OnChangeState(new ContentUpdateConnectionState<T>());
        }
        else if (EnumUtils.IsEquals(gameEvent, ContentUpdateEvent.ON_PROCEED_TO_GAME))
        {

            // Pending means the download chain never reached its finished path, so the installed
            // bundle versions are requested again before continuing. The manager dispatches
            // ON_FINISHED_SENDING_REQUESTS once all of them have been sent, and that event lands
            // in the last branch below.
            if (target.GetContentLoadPending())
            {

                AssetBundleInformation[] correctAssetInformation = ScriptableObjectsCache.SAVE.saveStructure.GetCurrentInstalledAssetBundlesInformation();

                List<UnityEngine.Networking.UnityWebRequest> requestList = target.CreateDownloadRequests(correctAssetInformation);

                for (int i = 0; i < requestList.Count; i++)
                {
                    // Keyed by bundle name, so GeneralAssetBundleLoader can look up the general
                    // bundle's request.
                    AssetBundleCache.requests[correctAssetInformation[i].name] = requestList[i];
                }

                target.LoadAssetBundlesBySendingRequests(requestList.ToArray());
            }
            else
            {

                target.ProceedToGame();
            }
        }
        else if (EnumUtils.IsEquals(gameEvent, ContentUpdateEvent.ON_FINISHED_SENDING_REQUESTS))
        {
            target.ProceedToGame();
        }
    }
    #endregion
}
