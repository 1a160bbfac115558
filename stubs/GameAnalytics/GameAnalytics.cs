// Stand-in for GameAnalyticsSDK.GameAnalytics: sends nothing; records each event as a line a test can read back.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        private static readonly List<string> events = new List<string>();

        // Host/test side, no game script reads it: every event so far, e.g. "design:Ambient_1:Level_01:level_start=12.5".
        public static IReadOnlyList<string> RecordedEvents
        {
            get { return events.AsReadOnly(); }
        }

        // Host/test side, no game script calls it: forgets the recorded events.
        public static void ClearRecordedEvents()
        {
            events.Clear();
        }

        // Host side, called by EngineHost.Reset.
        internal static void HostReset()
        {
            ClearRecordedEvents();
        }

        public static void Initialize()
        {
            events.Add("initialize");
        }

        public static void NewDesignEvent(string eventName)
        {
            events.Add("design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            events.Add("design:" + eventName + "=" + Number(eventValue));
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            events.Add("business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            events.Add("progression:" + progressionStatus + ":" + progression01);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            events.Add("resource:" + flowType + ":" + currency + ":" + Number(amount) + ":" + itemType + ":" + itemId);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            events.Add("error:" + severity + ":" + message);
        }

        private static string Number(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
