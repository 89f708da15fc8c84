// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: this machine is not Android.
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>Test hook: answer as an Android device would.</summary>
	public static bool TestRunningOnAndroid;
	/// <summary>Test hook: on that device, whether the main expansion file is there.</summary>
	public static bool TestMainFilePresent;

	public static bool RunningOnAndroid()
	{
		return TestRunningOnAndroid;
	}

	public static string GetExpansionFilePath()
	{
		return TestRunningOnAndroid ? Application.persistentDataPath + "/obb" : null;
	}

	/// <summary>Null while the main expansion file is missing.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return expansionFilePath != null && TestMainFilePresent ? expansionFilePath + "/main.obb" : null;
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: FetchOBB");
	}
}
