// Stand-in for GameAnalyticsSDK.GAProgressionStatus: the stage of a progression event.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start = 1,
        Complete = 2
    }
}
