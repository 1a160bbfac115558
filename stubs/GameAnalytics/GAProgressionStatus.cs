// Stand-in for GameAnalyticsSDK.GAProgressionStatus: the stage of a progression event.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }
}
