// Stand-in for GameAnalyticsSDK.GAErrorSeverity: the severity of an error event.
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Info = 2
    }
}
