/*
 * Checks the content server before any bundle is downloaded. On entry it shows the connection
 * panel and asks the manager to fetch the Android version manifest, passing two callbacks. A
 * failed request leads to the error state. On success, the manifest's bundle list becomes download
 * requests, which are stored by bundle file name in AssetBundleCache.requests, saved as the last
 * loaded bundle list and handed to the manager. The app version is then compared with the server's
 * target version before moving to the download state.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

using MathResources;


public class ContentUpdateConnectionState<T> : TetragonState<T> where T : IContentUpdate
{

    public override void OnEnter(T t)
    {
        base.OnEnter(t);

        target.SetConnectionPanel(true);

        string connectionUrlAndroid                 = "http://content-server.example:8080/production/version/android";
        UnityWebRequest webRequest                  = UnityWebRequest.Get(connectionUrlAndroid);

        // The coroutine calls exactly one of the two callbacks once the request completes. By the
        // time ConnectionSucceeded runs, it has already filled the manager's bundle list and
        // target version from the manifest.
        target.StartConnectionWebRequestCoroutine(webRequest, ConnectionSucceeded, ConnectionFailed);
    }

    public override void OnFixedUpdate()
    {

    }

    public override void OnExit()
    {
        base.OnExit();

        target.SetConnectionPanel(false);
    }

    public void ConnectionSucceeded()
    {

        AssetBundleInformation[] bundlesInfo = target.GetBundlesData();
        List<UnityWebRequest> requestList = target.CreateDownloadRequests(bundlesInfo);

        for (int i = 0; i < requestList.Count; i++)
        {
            // Keyed by the last URL segment, which CreateDownloadRequests builds from the bundle
            // name, so later lookups by bundle name find the same request.
            AssetBundleCache.requests[requestList[i].url.Split('/').Last()] = requestList[i];
        }
        
        ScriptableObjectsCache.SAVE.saveStructure.SetLastLoadedAssetBundlesInformation(bundlesInfo);

        target.SetDownloadRequests(requestList);

        CheckAppVersion();

    }

    public void ConnectionFailed()
    {
        OnChangeState(new ContentUpdateErrorState<T>());
    }

    public void CheckAppVersion()
    {
        int[] targetVersion = Utilities.ParseVersionString(target.GetTargetAppVersion());
        int[] loadedVersion = Utilities.ParseVersionString(Application.version);

        if (targetVersion.Length < 3)               Debug.LogError("Target Application Version String in wrong format");
        else if (loadedVersion.Length < 3)          Debug.LogError("Local Application Version String in wrong format");
        else if(targetVersion.Length != loadedVersion.Length)
        {
            Debug.LogWarning("Target Version String and Local Version String not matching in lenght. On of them is in wrong format: " + "Target lenght is " + targetVersion.Length + "Local lenght is " + loadedVersion.Length);
        }
        

        // A version string in the wrong format is not compared. A higher major version is a hard
        // update; the minor and patch versions only count under the same major version.
        if (targetVersion.Length >= 3 && loadedVersion.Length >= 3
            && (loadedVersion[0] < targetVersion[0] || (loadedVersion[0] == targetVersion[0] && (loadedVersion[1] < targetVersion[1] || loadedVersion[2] < targetVersion[2]))))
        {
            // Only a lower major or minor version counts as a hard update and gets the error
            // texts. For example, local 1.2.0 against target 1.2.3 differs only in patch and skips
            // this block.
            if(loadedVersion[0] < targetVersion[0] || loadedVersion[1] < targetVersion[1])
            {
                target.SetTitleText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_TitleHardUpdatePending));
                target.SetMessageText(StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_MessageHardUpdatePending));
                target.SetButtonsText();

                OnChangeState(new ContentUpdateErrorState<T>());
            }

        }

        OnChangeState(new ContentUpdateDownloadState<T>());

    }
}
