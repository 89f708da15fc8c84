/*
 * Full-screen transition effect. The transform shrinks to 0.15 while an image fades in, then a
 * caller's action runs at the midpoint. After that the transform grows to 3 while the image fades
 * out, and the panel deactivates itself. Tweens are held in fields and cleared before each phase,
 * so a new transition interrupts an old one. Raycasters are disabled from start to midpoint,
 * blocking input while the screen changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Prime31.ZestKit;

public class TransitionPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private float	m_transitionDuration = 1f;
	[SerializeField] private RectTransform m_transitionTransform;
	[SerializeField] private Image			m_transitionFadeImage;
	[SerializeField] private List<GraphicRaycaster>	m_raycasters;
	#endregion

	#region Private Vars
	private Action	m_onMidpoint;
	
	private ITween<Vector3>	m_scaleInTween;
	private ITween<Vector3>	m_scaleOutTween;
	private ITween<float>	m_fadeInTween;
	private ITween<float>	m_fadeOutTween;
	#endregion

	#region Public Static Methods
	public static void DoTransition( Action onMidpoint = null )
	{
		// The panel is fetched and activated here, so callers only pass the midpoint action.
		TransitionPanel panel = PanelManager.Instance.GetPanel( "TransitionPanel" ).GetComponent<TransitionPanel>();
		panel.gameObject.SetActive( true );
		panel.StartTransition( onMidpoint );
	}
	#endregion

	#region Public Methods
	public void StartTransition( Action onMidpoint )
	{
		m_onMidpoint = onMidpoint;

		// Each half takes half the duration; with the default of 1 s, the scale-in takes 0.5 s.
		float halfTime = m_transitionDuration * 0.5f;

		ClearAllTweens();

		m_scaleInTween = m_transitionTransform.ZKlocalScaleTo( new Vector3( 0.15f, 0.15f, 0.15f ), halfTime ).setEaseType( EaseType.Linear ).setCompletionHandler( delegate( ITween<Vector3> tw ) {
			OnTweenScaleInComplete();
		} );
		m_scaleInTween.start();

		// With halfTime 0.5, the fade starts after 0.333 s and lasts 0.1 s, so it ends around
		// 0.433 s, just before the scale-in finishes at 0.5 s.
		m_fadeInTween = m_transitionFadeImage.ZKalphaTo( 1f, halfTime / 5f ).setEaseType( EaseType.Linear ).setDelay( halfTime - halfTime/3f );
		m_fadeInTween.start();

		SetRaycastersEnabled( false );
	}
	#endregion

	#region Private Methods
	private void OnTweenScaleInComplete()
	{
		StartCoroutine( HandleMidpoint() );
	}

	private IEnumerator HandleMidpoint()
	{
		// Stops and drops the finished scale-in and fade-in tweens before the second half starts.
		ClearAllTweens();

		// A frame passes before the midpoint action and another before the scale-out starts,
		// keeping the action apart from both tween phases.
		yield return new WaitForEndOfFrame();

		OnMidpointReached();

		yield return new WaitForEndOfFrame();

		m_scaleOutTween = m_transitionTransform.ZKlocalScaleTo( new Vector3( 3f, 3f, 3f ), m_transitionDuration/2f ).setEaseType( EaseType.Linear ).setCompletionHandler( delegate( ITween<Vector3> tw ) {
			OnTweenPositionComplete();
		} );
		m_scaleOutTween.start();

		// The fade-out takes a tenth of the duration (0.1 s by default), while the scale-out takes
		// half (0.5 s).
		m_fadeOutTween = m_transitionFadeImage.ZKalphaTo( 0f, m_transitionDuration/10f ).setEaseType( EaseType.Linear );
		m_fadeOutTween.start();
	}
	
	private void OnMidpointReached()
	{
		if ( m_onMidpoint != null )
		{
			m_onMidpoint();
			// Cleared after running so the action fires at most once per transition.
			m_onMidpoint = null;
		}

		SetRaycastersEnabled( true );
	}
	
	private void OnTweenPositionComplete()
	{
		ClearAllTweens();
		// The panel stays hidden until DoTransition activates it again.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops any tween that is still running and nulls all four fields, so a restarted transition
	/// begins from a clean state.
	/// </summary>
	private void ClearAllTweens()
	{
		if ( m_scaleInTween != null )
		{
			if ( m_scaleInTween.isRunning() )
				m_scaleInTween.stop( false );
			m_scaleInTween = null;
		}

		if ( m_scaleOutTween != null )
		{
			if ( m_scaleOutTween.isRunning() )
				m_scaleOutTween.stop( false );
			m_scaleOutTween = null;
		}

		if ( m_fadeInTween != null )
		{
			if ( m_fadeInTween.isRunning() )
				m_fadeInTween.stop( false );
			m_fadeInTween = null;
		}

		if ( m_fadeOutTween != null )
		{
			if ( m_fadeOutTween.isRunning() )
				m_fadeOutTween.stop( false );
			m_fadeOutTween = null;
		}
	}

	private void SetRaycastersEnabled( bool enabled )
	{
		for ( int i = 0, iEnd = m_raycasters.Count; i < iEnd; ++i )   
		{
			m_raycasters[i].enabled = enabled;
		}
	}
	#endregion
}
