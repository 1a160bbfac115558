/*
 * Downloads the queued bundles one at a time. Entering shows the download panel, clears the
 * failure flag and asks the manager to start the first request. Each finished download calls
 * OnDownloadSingleBundle, which starts the next one, so the chain ends only when the manager finds
 * the queue empty and calls either OnDownloadFinished or OnDownloadFailed. Both end paths first
 * merge the bundles that did download into the saved installed list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;


public class ContentUpdateDownloadState<T> : TetragonState<T>, IGameEventListener where T : IContentUpdate
{
    /// <summary>
    /// Empty, so registering this state subscribes it to no events.
    /// </summary>
    private System.Enum[] eventsToRegister  = new System.Enum[0];

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.SetDownloadPanel(true);

        Debug.Log("Starting Download State");

        target.SetDownloadFailed(false);

        target.StartDownloadCoroutine(OnDownloadSingleBundle, OnDownloadFailed, OnDownloadFinished);
    }

    public override void OnFixedUpdate()
    {

    }

    public override void OnExit()
    {
        base.OnExit();

        target.SetDownloadPanel(false);
    }

    public void OnDownloadSingleBundle()
    {
        Debug.Log("Finished Processing Single Download");

        target.StartDownloadCoroutine(OnDownloadSingleBundle, OnDownloadFailed, OnDownloadFinished);
    }

    public void OnDownloadFailed()
    {
        Debug.Log("Download Failed");

        target.UpdateSuccessfullyUpdatedBundles();

        target.SetTitleText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_TitleDownloadFailed));

        // Whether the installed bundles are still usable decides the buttons: a hard update offers
        // only retry, otherwise both retry and continue are offered.
        if (!target.CheckCurrentBundlesVersion())
        {
            target.SetMessageText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_MessageHardUpdatePending));
            target.SetButtonsText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_RetryButton));
        }
        else
        {
            target.SetMessageText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_MessageSoftUpdatePending));
            target.SetButtonsText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_RetryButton), StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_ContinueButton));
        }

        // The texts are set before the state change because the error state's entry copies them
        // into the panel.
        OnChangeState(new ContentUpdateErrorState<T>());
    }

    public void OnDownloadFinished()
    {
        Debug.Log("Downloads Finished");

        target.UpdateSuccessfullyUpdatedBundles();
        target.ProceedToGame();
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

    }
    #endregion
}
