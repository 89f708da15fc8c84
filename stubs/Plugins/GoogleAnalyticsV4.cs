// Stand-in for the Google Analytics V4 plug-in: nothing is sent; each call prints one line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;

	private void Awake()
	{
		instance = this;
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics: LogScreen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("Analytics: LogEvent " + eventCategory + ", " + eventAction + ", " + eventLabel + ", " + value);
	}
}
