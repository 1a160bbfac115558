/*
 * Plays the intro video. When the video ends or is skipped, it sends an analytics event, hides the
 * parent object and invokes the serialized callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class IntroController : MonoBehaviour
{
    [SerializeField] private UnityEvent videoFinishedCallback;

    [SerializeField] private VideoPlayer videoPlayer;

    private void Awake()
    {
        videoPlayer.loopPointReached += OnVideoEnd;
        GameAnalyticsSDK.GameAnalytics.Initialize();
    }

    private void FinishCinematic()
    {
        transform.parent.gameObject.SetActive(false);

        videoFinishedCallback.Invoke();
    }

    public void SkipCinematic()
    {
        // Progress is frame divided by frameCount, times 100, truncated: frame 150 of 600 reports
        // 25.
        AnalyticsManager.Instance.DispatchLevelEvent("Menu", "Intro", "video_skipped", (int)((videoPlayer.frame / (float) videoPlayer.frameCount) * 100));

        FinishCinematic();
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        AnalyticsManager.Instance.DispatchLevelEvent("Menu", "Intro", "video_finished", -1);

        FinishCinematic();
    }
}
