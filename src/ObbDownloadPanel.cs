using System;
using UnityEngine;

/// <summary>
/// Shown by PreloadPanel while the main expansion file is missing. It asks the downloader for the
/// file and calls OnComplete once the main path exists. OnComplete is set after the panel is
/// activated, so nothing completes before the first Update.
/// </summary>
public class ObbDownloadPanel : MonoBehaviour
{
	#region Public Vars
	public Action OnComplete;
	#endregion

	#region Private Vars
	private string m_expansionPath;
	#endregion

	#region Unity Methods
	private void Start()
	{
		m_expansionPath = GooglePlayDownloader.GetExpansionFilePath();
		GooglePlayDownloader.FetchOBB();
	}

	private void Update()
	{
		if (GooglePlayDownloader.GetMainOBBPath(m_expansionPath) == null)
		{
			return;
		}

		gameObject.SetActive(false);
		OnComplete();
	}
	#endregion
}
