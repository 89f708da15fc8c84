/*
 * Plays a reveal animation when this object's HiddenObject is found. Each child image is cloned
 * with a ScaleAndFadeImage added, while the original image pulses in scale, settles back and fades
 * out. Found is a static event shared by all hidden objects, so the handler filters for the one on
 * this object. Tweened images and objects are recorded so OnDestroy can stop their tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine.UI;

[RequireComponent(typeof(HiddenObject))]
public class HiddenObjectDiscoverEffect : MonoBehaviour 
{
	private HiddenObject m_hiddenObject;

	[SerializeField] private float m_pulseDuration = 0.35f;
	[SerializeField] private float m_holdScale = 1.25f;
	[SerializeField] private float m_settleDuration = 0.6f;
	[SerializeField] private float m_settleDelay = 0.6f;
	[SerializeField] private Color m_pulseColor = Color.white;
	[SerializeField] private float m_fadeDelay = 1f;
	[SerializeField] private float m_fadeDuration = 2f;
	
	private List<GameObject> m_imageClones;
	private ITween<float> m_tweens;
	private List<GameObject> m_tweeningObjects;
	private List<Image> m_tweeningImages;

	void Awake()
	{
		m_hiddenObject = GetComponent<HiddenObject>();
		m_imageClones = new List<GameObject>();
		m_tweeningObjects = new List<GameObject>();
		m_tweeningImages = new List<Image>();
	}

	void Update()
	{
	
	}

	void OnEnable()
	{
		HiddenObject.Found += OnHiddenObjectFound;
	}

	void OnDisable()
	{
		HiddenObject.Found -= OnHiddenObjectFound;
	}

	private void OnHiddenObjectFound(HiddenObject hiddenObject)
	{
		if(hiddenObject == m_hiddenObject)
		{
			PlayEffect();
		}
	}

	public void PlayEffect()
	{
		// The image list is taken before cloning, so this call does not process its own clones. An
		// Image on this object itself is skipped.
		var images = gameObject.GetComponentsInChildren<Image>();
		foreach(var c in images)
		{
			if(c.gameObject == gameObject) continue;
			var imageObject = c.gameObject;
			
			GameObject clone = (GameObject) GameObject.Instantiate(imageObject, imageObject.transform.position, imageObject.transform.rotation);
			clone.transform.SetParent(gameObject.transform);
			clone.transform.localScale = imageObject.transform.localScale;
			
			var scaleAndFade = clone.AddComponent<ScaleAndFadeImage>();
			scaleAndFade.Play();
			
			var endScale = imageObject.transform.localScale;
			
			// restore the scale from before the clone was created
			imageObject.transform.ZKlocalScaleTo(endScale, m_settleDuration).setFrom(new Vector3(m_holdScale, m_holdScale, m_holdScale)).setDelay(m_settleDelay).setEaseType(EaseType.QuadIn).start();
			
			// With the defaults, scale runs from 0.5 to 1.25 by 0.35 s and holds there. The
			// delayed settle tween then returns it to the original scale between 0.6 s and 1.2 s.
			imageObject.transform.ZKlocalScaleTo(new Vector3(m_holdScale, m_holdScale, m_holdScale), m_pulseDuration)
				.setFrom(new Vector3(0.5f, 0.5f, 0.5f))
				.setEaseType(EaseType.BackOut).
				start();
			
			// The fade runs from 1 s to 3 s, and its completion deactivates this whole object, not
			// just the image.
			c.ZKalphaTo(0f, m_fadeDuration).setDelay(m_fadeDelay).setEaseType(EaseType.Linear).setCompletionHandler(tw => {gameObject.SetActive(false);}).start();
			
			m_tweeningObjects.Add(imageObject);
			m_tweeningImages.Add(c);
		}
	}

	public void OnDestroy()
	{
		// With no ZestKit instance there are no tweens to stop.
		if(ZestKit.instance == null)
			return;

		for(int i = 0, count = m_tweeningImages.Count; i < count; i++)
		{
			var image = m_tweeningImages[i];
			ZestKit.instance.stopAllTweensWithTarget(image, false);
		}

		for(int i = 0, count = m_tweeningObjects.Count; i < count; i++)
		{
			var tweeningObject = m_tweeningObjects[i];
			ZestKit.instance.stopAllTweensWithTarget(tweeningObject, false);
		}
	}
}
