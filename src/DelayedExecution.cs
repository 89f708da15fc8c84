using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action once after a delay, hosted on a GameObject so the wait ends with it.
/// </summary>
public static class DelayedExecution
{
	public class WaitController : MonoBehaviour
	{
		public IEnumerator Wait(Action callback, float delaySeconds)
		{
			yield return new WaitForSeconds(delaySeconds);
			UnityEngine.Object.Destroy(this);
			callback();
		}
	}

	public static WaitController DoSomethingLater(GameObject host, Action callback, float delaySeconds)
	{
		WaitController waitController = host.AddComponent<WaitController>();
		waitController.StartCoroutine(waitController.Wait(callback, delaySeconds));
		return waitController;
	}
}
