/*
 * Declares the steps of an asset bundle update screen: toggling connection, download and error
 * panels, checking bundle versions, building and running web requests with callbacks, and then
 * proceeding to the game.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;

public interface IContentUpdate
{
    bool IsListening();
    void SetConnectionPanel(bool value);
    void SetDownloadPanel(bool value);
    void SetErrorPanel(bool value);
    void ProceedToGame();
    void UpdateSuccessfullyUpdatedBundles();
    bool CheckCurrentBundlesVersion();
    void SetDownloadFailed(bool value);
    bool GetDownloadFailed();
    List<UnityWebRequest> CreateDownloadRequests(AssetBundleInformation[] bundlesInfo);
    /// <summary>
    /// Connection results come back only through the two argumentless callbacks, so no error detail
    /// reaches the caller this way.
    /// </summary>
    void StartConnectionWebRequestCoroutine(UnityWebRequest webRequest, UnityAction OnConnectionSucceeded, UnityAction OnConnectionFailed);
    string GetTargetAppVersion();
    AssetBundleInformation[] GetBundlesData();
    void SetDownloadRequests(List<UnityWebRequest> requests);
    /// <summary>
    /// Progress per bundle, failure and completion are each reported through their own UnityAction.
    /// </summary>
    void StartDownloadCoroutine(UnityAction OnDownloadSingleBundle, UnityAction OnDownloadFailed, UnityAction OnDownloadFinished);
    void SetTitleText(string title);
    void SetMessageText(string message);
    void SetButtonsText(string retry = "", string proceed = "");
    bool GetContentLoadPending();
    void LoadAssetBundlesBySendingRequests(UnityWebRequest[] requests);
}
