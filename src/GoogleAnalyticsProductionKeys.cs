/*
 * Copies per-platform tracking codes set in the Inspector into the GoogleAnalyticsV4 component on
 * the same GameObject during Awake.
 */
using UnityEngine;


//  For automatically changing over keys
[RequireComponent(typeof(GoogleAnalyticsV4))]
public class GoogleAnalyticsProductionKeys : MonoBehaviour 
{
    [SerializeField] private string m_androidTrackingCode;
    [SerializeField] private string m_iOSTrackingCode;
    [SerializeField] private string m_otherTrackingCode;

	private void Awake() 
	{
		var ga = GetComponent<GoogleAnalyticsV4>();
		Debug.Log("Setting Google Analytics to production tracking codes");
		ga.androidTrackingCode	= m_androidTrackingCode;
		ga.IOSTrackingCode		= m_iOSTrackingCode;
		ga.otherTrackingCode	= m_otherTrackingCode;
	}
}
