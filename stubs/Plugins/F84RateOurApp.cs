// Stand-in for the rate-this-app prompt plug-in: no prompt here; it logs, then calls back at once.
using System;
using UnityEngine;

public static class F84RateOurApp
{
	public static void Show(string title, Action onComplete)
	{
		Debug.Log("RateOurApp: Show " + title);
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
