// Stand-in for Google Analytics (GoogleAnalyticsV4): each hit is logged with Debug.Log, nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
    public void LogEvent(string category, string action, string label, long value = 0) {
        Debug.Log("analytics event " + category + "/" + action + "/" + label + "/" + value);
    }

    public void LogScreen(string title) { Debug.Log("analytics screen " + title); }
}
