/*
 * Implements IContentUpdate for the content-update states. It owns the three panels, the state
 * machine, the web requests and the bundle lists, and the states call into it step by step. The
 * connection coroutine fills assetBundleInformations and targetAppVersion from the server
 * manifest, or from the saved last-loaded list on failure. The download queue is then consumed
 * from the front, one coroutine per bundle, guarded by an unscaled-time timeout that resets
 * whenever progress moves. Error texts wait in fields until the panel is shown, and successful
 * downloads are merged into the saved installed list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;
using MathResources;

public class ContentUpdateManager : MonoBehaviour, IContentUpdate
{
    #region Fields

    private AssetBundles assetBundles;

    /// <summary>
    /// Set only when the download queue empties without failure; ErrorState reads its inverse
    /// through GetContentLoadPending.
    /// </summary>
    private bool             downloadRequestsSent;
    /// <summary>
    /// Set by any failed bundle download without stopping the queue; it is checked only once the
    /// queue runs empty.
    /// </summary>
    private bool             downloadFailed;

    /// <summary>
    /// Queue of pending bundle requests, consumed from index 0. It stays null until the connection
    /// state calls SetDownloadRequests.
    /// </summary>
    List<UnityWebRequest>   downloadRequests ;
    /// <summary>
    /// Queue length at the first download. It is set only while still 0, so once per component
    /// lifetime.
    /// </summary>
    private int             totalDownloads;
    private int             currentDownloads;
    private float           currentDownloadProgress;

    private string                              targetAppVersion                              = string.Empty;
    private List<AssetBundleInformation>        assetBundleInformations                       = new List<AssetBundleInformation>();
    /// <summary>
    /// Bundles that downloaded successfully in this run; UpdateSuccessfullyUpdatedBundles merges
    /// them into the saved installed list.
    /// </summary>
    private List<AssetBundleInformation>        successfullyDownloadedAssetBundleInformations = new List<AssetBundleInformation>();

    [Header("Connection Panel")]
    [SerializeField] private GameObject                 connectionPanel;

    [Header("Download Panel")]
    [SerializeField] private GameObject                 downloadPanel;
    [SerializeField] private TextMeshProUGUI            downloadPanelMessageText;
    [SerializeField] private TextMeshProUGUI            downloadPanelPackageName;
    [SerializeField] private TextMeshProUGUI            downloadPanelProgressText;
    [SerializeField] private Slider                     downloadPanelProgresBar;

    [Header("Error Panel")]
    [SerializeField] private GameObject                 errorPanel;
    [SerializeField] private TextMeshProUGUI            errorPanelTitleText;
    [SerializeField] private TextMeshProUGUI            errorPanelMessageText;
    [SerializeField] private TextMeshProUGUI            errorPanelRetryButtonText;
    [SerializeField] private TextMeshProUGUI            errorPanelProceedButtonText;
    [SerializeField] private TextMeshProUGUI            errorPanelRetryButtonCentralText;

    /// <summary>
    /// Held until SetErrorPanel copies them to the panel; an empty button text hides the matching
    /// button.
    /// </summary>
    private string                              downloadMessage               = string.Empty;
    private string                              errorTitle                    = string.Empty;
    private string                              errorMessage                  = string.Empty;
    private string                              errorRetryButton              = string.Empty;
    private string                              errorProceedButton            = string.Empty;

    private TetragonStateMachine<IContentUpdate> stateMachine;

    /// <summary>
    /// Seconds since the timeout counter last started or progress last moved, measured in unscaled
    /// time.
    /// </summary>
    private float currentTime;
    private int timeoutValue;
    private bool timerActive;
    #endregion

    #region Monobehaviour

    /// <summary>
    /// Panels start hidden and the save data is initialized before anything reads it. With server
    /// loading disabled, the quality-adjust scene loads at once and no state machine is created.
    /// </summary>
    private void Start()
    {
        connectionPanel.SetActive(false);
        downloadPanel.SetActive(false);
        errorPanel.SetActive(false);

        ScriptableObjectsCache.SAVE.InitializeData();

        if (!ScriptableObjectsCache.CONFIG.loadAssetBundleFromServer)
        {
            SceneManager.LoadScene(SceneNames.QUALITY_ADJUST);
            return;
        }

        stateMachine = new TetragonStateMachine<IContentUpdate>(this, new ContentUpdateConnectionState<IContentUpdate>());
        stateMachine.StartMachine();
    }
    private void Update()
    {
        // Unscaled time keeps a paused timeScale from stalling the timeout. Stopping at the limit
        // leaves currentTime at or past timeoutValue, so GetTimeoutStatus stays true until the
        // counter is reset.
        if (timerActive)
        {
            currentTime += Time.unscaledDeltaTime;

            if (currentTime >= timeoutValue)
            {
                timerActive = false;
            }

        }
    }
    #endregion

    #region Listener

    /// <summary>
    /// The content-update states return this value from their own IsListening.
    /// </summary>
    public bool IsListening()
    {
        return gameObject.activeInHierarchy;
    }

    #endregion

    #region Bundle Managing

    /*Sets the kind of panel that is active*/
    public void SetConnectionPanel(bool value)
    {
        connectionPanel.SetActive(value);
    }
    public void SetDownloadPanel(bool value)
    {
        downloadPanel.SetActive(value);
    }
    /// <summary>
    /// Texts are copied only here, so they must be set before the panel is shown. With both retry
    /// and proceed texts, the side retry button and the proceed button appear. With only a retry
    /// text, the central retry button appears. With only a proceed text, just proceed appears. With
    /// both empty, no buttons appear.
    /// </summary>
    public void SetErrorPanel(bool value)
    {
        errorPanel.SetActive(value);

        errorPanelTitleText.text            = errorTitle;
        errorPanelMessageText.text          = errorMessage;
        
        errorPanelRetryButtonText.transform.parent.gameObject.SetActive(errorRetryButton != string.Empty && errorProceedButton != string.Empty);

        errorPanelRetryButtonText.text      = errorRetryButton;
         
        errorPanelRetryButtonCentralText.transform.parent.gameObject.SetActive(errorRetryButton != string.Empty && errorProceedButton == string.Empty);
        errorPanelRetryButtonCentralText.text = errorRetryButton;

        errorPanelProceedButtonText.transform.parent.gameObject.SetActive(errorProceedButton != string.Empty);

        errorPanelProceedButtonText.text    = errorProceedButton;
    }

    /*Checks if there's a new version available for the bundles*/
    public bool CheckCurrentBundlesVersion()
    {
        // Returns true when the installed bundles can be used as they are. Only bundles this save
        // may load are compared. Having fewer installed entries than loaded ones, or none at all,
        // fails at once; this check counts entries without matching names.
        bool result = false;

        AssetBundleInformation[] loadedInfo    = GetLoadedInformation(assetBundleInformations).ToArray();

        AssetBundleInformation[] installedInfo = ScriptableObjectsCache.SAVE.saveStructure.GetCurrentInstalledAssetBundlesInformation();

        Debug.Log("LoadedInfo: " + loadedInfo.Length);
        Debug.Log("installedInfo: " + installedInfo.Length);

        if (installedInfo.Length < loadedInfo.Length || installedInfo.Length <1)
        {
            Debug.Log("Bundles Invalid: not all bundles installed");
                return false;
        }
            
        // For each pair with the same name, a lower installed major version, or a lower minor
        // under the same major, is a hard update. Installed 1.2.0 against loaded 1.3.0 fails;
        // 1.2.0 against 1.2.5 stays valid. Each version string must parse to at least three
        // numbers.
        for (int loaded = 0; loaded < loadedInfo.Length; loaded++)
        {
            for (int installed = 0; installed < installedInfo.Length; installed++)
            {
                if (loadedInfo[loaded].name == installedInfo[installed].name)
                {
                    int[] loadedVersion    = Utilities.ParseVersionString(loadedInfo[loaded].version);
                    int[] installedVersion = Utilities.ParseVersionString(installedInfo[installed].version);

                    if (installedVersion[0] < loadedVersion[0] || (installedVersion[0] == loadedVersion[0] && (installedVersion[1] < loadedVersion[1] || installedVersion[2] < loadedVersion[2])))
                    {

                        if (installedVersion[0] < loadedVersion[0] || installedVersion[1] < loadedVersion[1])
                        {
                            result = true;
                        }

                    }

                }
            }

        }

        if (result)
        {
            Debug.Log("Bundles Invalid: Hard update Found");
            return false;
        }

        Debug.Log("Bundles Valid");
        return true;
    }

    /*Setting a value*/
    public void SetDownloadFailed(bool value)
    {
        downloadFailed = value;
    }

    /*Getting a value*/
    public bool GetDownloadFailed()
    {
        return downloadFailed;
    }

    /*Loads the General scene*/
    public void ProceedToGame()
    {
        // The save data is written before the scene load, which replaces the current scene and
        // this component with it.
        ScriptableObjectsCache.SAVE.SaveDataToMemory();

        SceneManager.LoadScene(SceneNames.LOAD_GENERAL_ASSET_BUNDLE);
    }
    #endregion

    #region Connection Manager
    /*Connection Manager*/
    public void StartConnectionWebRequestCoroutine(UnityWebRequest webRequest, UnityAction OnConnectionSucceeded, UnityAction OnConnectionFailed)
    {
        // The coroutine invokes exactly one of the callbacks once the request finishes.
        StartCoroutine(ConnectionWebRequest(webRequest,OnConnectionSucceeded, OnConnectionFailed));
    }
    public string GetTargetAppVersion()
    {
        return targetAppVersion;
    }
    public AssetBundleInformation[] GetBundlesData()
    {
        return assetBundleInformations.ToArray();
    }
    public void SetDownloadRequests(List<UnityWebRequest> requests)
    {
        downloadRequests = requests;
    }
    private IEnumerator ConnectionWebRequest(UnityWebRequest webRequest, UnityAction OnConnectionSucceeded, UnityAction OnConnectionFailed)
    {
        webRequest.timeout = TetragonConstants.BundleServer.TIMEOUT;

        yield return webRequest.SendWebRequest();

        // On failure, the last manifest saved by the connection state stands in for the server
        // list. CheckCurrentBundlesVersion then decides whether a skip button appears beside
        // retry; with outdated or missing bundles, only retry is offered.
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            assetBundleInformations             = (ScriptableObjectsCache.SAVE.saveStructure.GetLastLoadedAssetBundleInformations()).ToList();

            errorTitle                          = StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_TitleConnection);
            errorMessage                        = StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_MessageConnection); ;
            errorRetryButton                    = StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_RetryButton);

            if (CheckCurrentBundlesVersion())
            {
                errorProceedButton              = StringTable.GetText(TetragonConstants.DialogueTextKeys.ErrorPanel_SkipUpdateButton);
            }
            else
            {
                errorProceedButton              = string.Empty;
            }

            OnConnectionFailed();
        }
        else
        {
            // The list and target version are filled before the callback, because
            // ConnectionSucceeded reads them at once.
            PopulateAssetBundlesData(webRequest.downloadHandler.text);

            OnConnectionSucceeded();
        }

        // Disposed only after the callbacks have run and the manifest text has been parsed.
        webRequest.Dispose();
    }
    private void PopulateAssetBundlesData(string jsonText)
    {
        AssetBundles data       = JsonUtility.FromJson<AssetBundles>(jsonText);

        targetAppVersion        = data.version;

        // Cleared and refilled from the parsed manifest, so a retry replaces entries rather than
        // appending them.
        assetBundleInformations.Clear();

        foreach (AssetBundleInformation bundle in data.bundles)
        {
            assetBundleInformations.Add(bundle);
        }
    }
    #endregion

    #region Loading Manager
    /*Loading Manager*/
    public void StartDownloadCoroutine(UnityAction OnDownloadSingleBundle, UnityAction OnDownloadFailed, UnityAction OnDownloadFinished)
    {
        // Each call takes one request off the front. The download state calls this again from
        // OnDownloadSingleBundle after every finished download, so the queue drains one bundle at
        // a time.
        if (downloadRequests.Count > 0)
        {
            if (totalDownloads == 0)
            {
                InitializeDownloadPanelInfo();
            }

            // Runs before RemoveAt, so the panel shows the bundle about to start. With 3 queued
            // and totalDownloads 3, the counter reads (1/3).
            UpdateDownloadPanelInfo();

            UnityWebRequest request = downloadRequests[0];
            downloadRequests.RemoveAt(0);

            StartCoroutine(AssetBundleDownload(request, OnDownloadSingleBundle));
            // The timeout restarts for each bundle, and DownloadProgressUpdate resets it whenever
            // progress moves, so only a stalled download reaches the limit.
            StartTimeoutCounter(TetragonConstants.BundleServer.TIMEOUT);
            StartCoroutine(DownloadProgressUpdate(request));
        }
        else
        {
            
            // The saved list is the manifest stored by the connection state. If it is empty, or
            // any earlier bundle failed, the failed path is taken.
            if (ScriptableObjectsCache.SAVE.saveStructure.GetLastLoadedAssetBundleInformations().Length > 0 && !downloadFailed)
            {
                downloadRequestsSent = true;
                OnDownloadFinished();
            }
            else
            {
                OnDownloadFailed();
            }
        }
    }
    
    private IEnumerator AssetBundleDownload(UnityWebRequest downloadRequest, UnityAction OnDownloadSingleBundle)
    {
        Debug.Log("Downloading From: " + downloadRequest.url);

        yield return downloadRequest.SendWebRequest();

        // An error only sets the flag. Success is recorded by matching the URL's last segment to a
        // bundle name, which CreateDownloadRequests builds into the URL. Either way, the chain
        // continues through OnDownloadSingleBundle.
        if (downloadRequest.isHttpError || downloadRequest.isNetworkError)
        {
            errorMessage    = downloadRequest.error;

            Debug.Log("Download Error: " + downloadRequest.error);
            downloadFailed = true;
        }
        else
        {

            string name = downloadRequest.url.Split('/').Last();

            for (int i = 0; i < assetBundleInformations.Count; i++)
            {
                if (assetBundleInformations[i].name == name)
                {
                    successfullyDownloadedAssetBundleInformations.Add(assetBundleInformations[i]);
                    break;
                }
            }

        }
        
        OnDownloadSingleBundle();
    }
    
    /// <summary>
    /// Polls every 0.1 seconds by starting a fresh copy of itself until the request is done. Any
    /// change in progress resets the timeout counter to zero, and once the counter reaches the
    /// limit the request is aborted.
    /// </summary>
    private IEnumerator DownloadProgressUpdate(UnityWebRequest webRequest)
    {
        if (currentDownloadProgress != webRequest.downloadProgress) UpdateTimeoutCounter(0);

        currentDownloadProgress                                                       = webRequest.downloadProgress;
        downloadPanelProgresBar.value                                                 = currentDownloadProgress;

        yield return new WaitForSeconds(0.1f);//! update delay in a pseudo fixed update;

        if (GetTimeoutStatus()) webRequest.Abort();

        if (!webRequest.isDone)
        {
            StartCoroutine(DownloadProgressUpdate(webRequest));
        }
    }
    
    public void InitializeDownloadPanelInfo()
    {
        // Runs only while totalDownloads is 0 and before the first request is removed, so the
        // total is the full queue length.
        totalDownloads          = downloadRequests.Count;
        successfullyDownloadedAssetBundleInformations.Clear();
    }
    
    public void UpdateDownloadPanelInfo()
    {
        // The last URL segment is the bundle name; a name with no matching constant keeps the
        // fallback text.
        string[] urlArray       = downloadRequests[0].url.Split('/');

        downloadMessage         = StringTable.GetText(TetragonConstants.DialogueTextKeys.DownloadPanel_Message);
        currentDownloads        = totalDownloads + 1 - downloadRequests.Count;
        currentDownloadProgress = downloadRequests[0].downloadProgress;
        string packageName      = "name not found";

        if (urlArray[urlArray.Length - 1] == TetragonConstants.TextConstants.GENERAL) packageName           = StringTable.GetText(TetragonConstants.DialogueTextKeys.BundleName_General);
        else if (urlArray[urlArray.Length - 1] == TetragonConstants.TextConstants.FRUITFUL_FOREST) packageName = StringTable.GetText(TetragonConstants.DialogueTextKeys.BundleName_FruitfulForest);
        else if (urlArray[urlArray.Length - 1] == TetragonConstants.TextConstants.GNIK_CASTLE) packageName     = StringTable.GetText(TetragonConstants.DialogueTextKeys.BundleName_GnikCastle);
        else if (urlArray[urlArray.Length - 1] == TetragonConstants.TextConstants.NIGHT_FOREST) packageName   = StringTable.GetText(TetragonConstants.DialogueTextKeys.BundleName_NightForest);
        else if (urlArray[urlArray.Length - 1] == TetragonConstants.TextConstants.ANCIENT_STONES) packageName = StringTable.GetText(TetragonConstants.DialogueTextKeys.BundleName_AncientStones);

        downloadPanelMessageText.text           = downloadMessage;
        downloadPanelPackageName.text           = packageName;
        downloadPanelProgressText.text          = "(" + currentDownloads + "/" + totalDownloads + ")";
        downloadPanelProgresBar.value           = currentDownloadProgress;
    }
    
    /*Error Panel Button Set Up*/

    public void SetTitleText(string title)
    {
        errorTitle = title;
    }

    public void SetMessageText(string message)
    {
        errorMessage = message;
    }

    /// <summary>
    /// The empty defaults hide the matching error buttons; calling it with no arguments removes all
    /// of them.
    /// </summary>
    public void SetButtonsText(string retry = "", string proceed = "")
    {
        errorRetryButton    = retry;
        errorProceedButton  = proceed;
    }
    #endregion

    #region Buttons

    public void OnRetryConnection()
    {
        // The dispatched events are handled by ContentUpdateErrorState while it is registered.
        GameEventManager.Instance.DispatchEvent(ContentUpdateEvent.ON_RETRY_CONNECTION);
    }

    public void OnContinueToMainMenu()
    {
        GameEventManager.Instance.DispatchEvent(ContentUpdateEvent.ON_PROCEED_TO_GAME);
    }
    #endregion

    #region Other Methods

    public List<AssetBundleInformation> GetLoadedInformation(List<AssetBundleInformation> bundlesInfo)
    {
        List<AssetBundleInformation> result     = new List<AssetBundleInformation>();

        // Premium bundles are skipped unless the saved premium flag is set, the same filter
        // CreateDownloadRequests applies.
        bool premiumVersion                     = ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion();

        for (int i = 0; i < bundlesInfo.Count; i++)
        {
            if (bundlesInfo[i].PremiumContent() == true && premiumVersion == false) continue;

            result.Add(bundlesInfo[i]);
        }

        return result;
    }

    /*Updates the structure to contain the most recent versions*/
    public void UpdateSuccessfullyUpdatedBundles()
    {

        // With nothing installed yet, the successful list becomes the installed list unchanged.
        // Otherwise entries are merged by name: a downloaded bundle replaces an installed one of
        // the same name or is appended, and installed bundles not downloaded this run are kept.
        List<AssetBundleInformation> currentInstalledAssetBundlesInformation    = ScriptableObjectsCache.SAVE.saveStructure.GetCurrentInstalledAssetBundlesInformation().ToList();

        if (currentInstalledAssetBundlesInformation.Count < 1)
        {
            ScriptableObjectsCache.SAVE.saveStructure.SetCurrentInstalledAssetBundlesInformation(successfullyDownloadedAssetBundleInformations.ToArray());
            return;
        }
            

        for (int successful = 0; successful < successfullyDownloadedAssetBundleInformations.Count; successful++)
        {
            bool toPopulate                                                     = true;

            for (int current = 0; current < currentInstalledAssetBundlesInformation.Count; current++)
            {
                if (currentInstalledAssetBundlesInformation[current].name == successfullyDownloadedAssetBundleInformations[successful].name)
                {
                    currentInstalledAssetBundlesInformation[current]            = successfullyDownloadedAssetBundleInformations[successful];

                    toPopulate = false;
                }
            }

            if (toPopulate)
            {
                currentInstalledAssetBundlesInformation.Add(successfullyDownloadedAssetBundleInformations[successful]);
            }
        }

        ScriptableObjectsCache.SAVE.saveStructure.SetCurrentInstalledAssetBundlesInformation(currentInstalledAssetBundlesInformation.ToArray());
    }

    public List<UnityWebRequest> CreateDownloadRequests(AssetBundleInformation[] bundlesInfo)
    {
        bool premiumVersion                         = ScriptableObjectsCache.SAVE.saveStructure.GetPremiumVersion();

        List<UnityWebRequest> requestList           = new List<UnityWebRequest>();

        for (int i = 0; i < bundlesInfo.Length; i++)
        {
            if (bundlesInfo[i].PremiumContent() == true && premiumVersion == false) continue;

            string packageName            = "/" + bundlesInfo[i].name;
            // The cache key pairs the bundle name with a hash of its version string, so a new
            // version gets a new cache entry while an unchanged one can come from Unity's cache.
            Hash128 version               = Hash128.Compute(bundlesInfo[i].version);
            string connectionUrlAndroid   = "http://content-server.example:8080/production/bundle/android" + packageName;
            CachedAssetBundle cachedAsset   = new CachedAssetBundle(bundlesInfo[i].name, version);

            // A CRC of 0 skips the checksum check.
            requestList.Add(UnityWebRequestAssetBundle.GetAssetBundle(connectionUrlAndroid, cachedAsset, 0));
        }


        // Returned unsent; the list has fewer entries than bundlesInfo when premium bundles are
        // skipped.
        return requestList;
    }

    public bool GetContentLoadPending()
    {
        return !downloadRequestsSent;
    }

    public void LoadAssetBundlesBySendingRequests(UnityWebRequest[] requests)
    {
        StartCoroutine(SendBundleRequests(requests));
    }

    IEnumerator SendBundleRequests(UnityWebRequest[] requests)
    {
        // Sends the requests one after another, each with the bundle-server timeout. A failed
        // request does not stop the loop, and the finished event always follows.
        for (int i = 0; i < requests.Length; i++)
        {
            requests[i].timeout = TetragonConstants.BundleServer.TIMEOUT;
            yield return requests[i].SendWebRequest();
        }

        GameEventManager.Instance.DispatchEvent(ContentUpdateEvent.ON_FINISHED_SENDING_REQUESTS);
    }

    void StartTimeoutCounter(int seconds)
    {
        // Starts the timeout window; Update advances it and DownloadProgressUpdate checks it.
        currentTime         = 0;
        timeoutValue        = seconds;
        timerActive         = true;
    }
    void UpdateTimeoutCounter(float currentTime)
    {
        // DownloadProgressUpdate passes 0 here whenever progress moves.
        this.currentTime    = currentTime;
    }
    bool GetTimeoutStatus()
    {
        return currentTime >= timeoutValue;
    }
    #endregion
}
