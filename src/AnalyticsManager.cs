/*
 * Sends game analytics events to the GameAnalytics SDK through a single shared instance that is
 * created the first time it is requested. Level and player calls both build a colon-joined
 * "ambient:level:eventType" name and send it as a design event. Custom design events join any
 * number of path segments the same way. A numeric value is attached only when it is zero or more.
 */
using GameAnalyticsSDK;

public class AnalyticsManager
{

    /// <summary>
    /// Stays null until Instance is first read.
    /// </summary>
    private static AnalyticsManager instance = null;

    /// <summary>
    /// Private, so callers can only get an object through Instance.
    /// </summary>
    private AnalyticsManager()
    {
    }

    public static AnalyticsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AnalyticsManager();
            }
            return instance;
        }
    }


    public void Initialize()
    {
        GameAnalytics.Initialize();
    }

    /// <summary>
    /// Sends one event of each SDK kind with fixed test values, including design names whose
    /// segments differ from one another.
    /// </summary>
    public void DispatchTestEvents()
    {
        GameAnalytics.NewDesignEvent("Test:Design:Event", 1);
        GameAnalytics.NewDesignEvent("Test:Design:UnEvent", 2);
        GameAnalytics.NewDesignEvent("Test:NotDesign:Event", 3);
        GameAnalytics.NewDesignEvent("TestTest:Design:Event", 4);
        GameAnalytics.NewBusinessEvent("USD", 1, "testItem", "test000", "testcart");
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "testProgression");
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "testProgression");
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Undefined, "testResource", 3, "testItem", "test000");
        GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, "this is a test");
    }

    /// <summary>
    /// The value defaults to -1, which sends the design event without a value.
    /// </summary>
    public void DispatchLevelEvent(string ambient, string level, string eventType, int value = -1)
    {
        DispatchDesignEvent(ambient, level, eventType, value);
    }
    public void DispatchPlayerEvent(string ambient, string level, string eventType, int value)
    {
        DispatchDesignEvent(ambient, level, eventType, value);
    }

    private void DispatchDesignEvent(string ambient, string level, string eventType, int value = -1)
    {
        string text = ambient + ":" + level + ":" + eventType;

        // A negative value means no value: with value -1, "Forest:3:Start" is sent alone, while
        // with 0 it is sent carrying 0.
        if (value < 0)
        {
            GameAnalytics.NewDesignEvent(text);
        }
        else
        {
            GameAnalytics.NewDesignEvent(text, value);
        }
    }

    private void LogEvent(string ambient, string level, string eventType, int value)
    {
        string text = ambient + ":" + level + ":" + eventType;
    }

    /// <summary>
    /// Joins the segments with colons, so {"Shop","Buy","Sword"} becomes "Shop:Buy:Sword". An empty
    /// array sends nothing.
    /// </summary>
    public void DispatchCustomDesignEvent(string[] path, int value = -1)
    {
        if (path.Length < 1)
            return;

        string name = path[0];
        for (int i = 1; i < path.Length; i++)
        {
            name = name + ":" + path[i];
        }

        // Uses the same rule as DispatchDesignEvent: a negative value is left off the event.
        if (value < 0)
        {
            GameAnalytics.NewDesignEvent(name);
        }
        else
        {
            GameAnalytics.NewDesignEvent(name, value);
        }
    }
}
