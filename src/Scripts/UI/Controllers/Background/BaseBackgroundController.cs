using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//NOTE: This is the base class for House background, Village background and Murder Background. It holds a Day sprite and a night sprite
//These virtual methods will be implemented by their own classes
public class BaseBackgroundController : UIController
{
	protected BackgroundData m_backgroundData;
	protected SpriteRenderer m_DayGallowsSpriteRenderer;
	protected SpriteRenderer m_NightGallowsSpriteRenderer;
	protected GameObject m_particlePrefabInstance;

	protected virtual void Awake()
	{
		//Create day and night gallows sprite renderers
		//Load day sprite for gallows
		GameObject gallows_day = new GameObject("DayGallows");
		// Both gallows renderers are created here so Start and LoadBackground can use them; they
		// are children of this object and are destroyed with it.
		m_DayGallowsSpriteRenderer = gallows_day.AddComponent<SpriteRenderer>();
		gallows_day.transform.SetParent(transform);

		//Load night sprite for gallows
		GameObject gallows_night = new GameObject("NightGallows");
		m_NightGallowsSpriteRenderer = gallows_night.AddComponent<SpriteRenderer>();
		gallows_night.transform.SetParent(transform);
	}
	protected virtual void Start()
	{
		//Init to be day
		m_DayGallowsSpriteRenderer.gameObject.SetActive(true);
		// Start in the day state: only the day gallows is visible until a transition or AddGallows
		// changes it.
		m_NightGallowsSpriteRenderer.gameObject.SetActive(false);

		// Unsubscribed in OnDestroy; keep the pair in step so the service never calls back into a
		// destroyed controller.
		GlobalServiceLocator.UserService.OnEnvironmentalEffectsEnabledSettingChanged += HandleOnEnvironmentalEffectsEnabledSettingChanged;
	}

	private void OnDestroy()
	{
		GlobalServiceLocator.UserService.OnEnvironmentalEffectsEnabledSettingChanged -= HandleOnEnvironmentalEffectsEnabledSettingChanged;
	}

	private void HandleOnEnvironmentalEffectsEnabledSettingChanged(bool isEnabled)
	{
		if(isEnabled)
		{
			SetEnvironmentalEffect();
		}
		else
		{
			RemoveEnvironmentalEffect();
		}
	}

	//Load specific background based on the bgData info
	public virtual void LoadBackground(BackgroundData bgData)
	{
		#region DayGallows
		//As day sprite, load day gallows sprite
		CreateSprite(bgData.DayLynchFile, new Vector2(0f, 1f)).Then(sprite =>
		{
			//Set the sprite parent renderer's sprite
			m_DayGallowsSpriteRenderer.sprite = sprite;
			// Position and scale come from m_backgroundData, not bgData, so it must already be set
			// when the sprite arrives.
			m_DayGallowsSpriteRenderer.sortingLayerName = "CharHousePet";
			// Until SetGallowsZOrder runs, the day gallows sorts at 1 and the night gallows keeps
			// its default order.
			m_DayGallowsSpriteRenderer.sortingOrder = 1;
			//Set gallows Day position
			m_DayGallowsSpriteRenderer.transform.position = m_backgroundData.DayLynchPosition;
			m_DayGallowsSpriteRenderer.transform.localScale = m_backgroundData.DayLynchScale;
		});

		#endregion
		
		#region NightGallows
		//As night sprite, load night gallows sprite
		CreateSprite(bgData.NightLynchFile, new Vector2(0f, 1f)).Then(sprite =>
		{
			//Set the sprite parent renderer's sprite
			m_NightGallowsSpriteRenderer.sprite = sprite;
			m_NightGallowsSpriteRenderer.sortingLayerName = "CharHousePet";
			//Set gallows night position
			m_NightGallowsSpriteRenderer.transform.position = m_backgroundData.NightLynchPosition;
			m_NightGallowsSpriteRenderer.transform.localScale = m_backgroundData.NightLynchScale;
		});
		#endregion
		
		// This runs at once and does not wait for the gallows sprites; it also reads
		// m_backgroundData.
		SetEnvironmentalEffect();
	}
	
	private void SetEnvironmentalEffect()
	{
		if(!String.IsNullOrEmpty(m_backgroundData.EnvironmentFile)
			&& GlobalServiceLocator.UserService.Settings.EnvironmentalEffectsEnabled)
		{
			// Destroy any earlier instance so a reload or a settings toggle never leaves two
			// effects running.
			if(m_particlePrefabInstance != null)
			{
				Destroy(m_particlePrefabInstance);
			}
			
			UnityEngine.Object prefab = Resources.Load(m_backgroundData.EnvironmentFile);
			
			// EnvironmentFile must name a GameObject prefab under Resources, or this cast fails.
			m_particlePrefabInstance = (GameObject) Instantiate(prefab);
			m_particlePrefabInstance.GetComponent<Transform>().SetParent(transform);
		}
	}
	
	private void RemoveEnvironmentalEffect()
	{
		if(m_particlePrefabInstance != null)
		{
			Destroy(m_particlePrefabInstance);
		}
	}
	#region TransitionToNight
	//Transition to teh night background
	protected virtual IEnumerator TransitionToNightRoutine(float duration)
	{
		// Default does nothing; derived backgrounds override it with their own transition.
		yield return null;
	}
	//Call this method to start the TransitionToNight coroutine on the background
	public void TransitionToNight(float duration)
	{
		StartCoroutine(TransitionToNightRoutine(duration));
	}
	#endregion

	#region TransitionToDay
	//Transition to the day background
	protected virtual IEnumerator TransitionToDayRoutine(float duration)
	{
		yield return null;
	}
	//Call this method to start the TransitionToDay coroutine on the background
	public void TransitionToDay(float duration)
	{
		StartCoroutine(TransitionToDayRoutine(duration));
	}
	#endregion
	#region UtilityRoutines
	//Fade a sprite to a specified alpha
	public IEnumerator FadeSpriteTo(SpriteRenderer sprite, float alpha, float duration)
	{
		//Get the total time
		float totalTime = duration;
		// Progress is 1 - remaining/total: with duration 2 and 0.5 left, the colour is 75% of the
		// way to the target.
		float timeRemaining = duration;

		//Save the start color
		Color fromColor = sprite.color;
		// Only alpha changes; RGB stays as it was at the start. With a duration of 0 or less, the
		// loop never runs and the colour is untouched.
		Color toColor = sprite.color;

		//Get the toColor
		toColor.a = alpha;

		//Loop until the time has expired
		while (timeRemaining > 0f)
		{
			//Lerp our colors - percent complete is going to be 1 - remaining 
			Color currentColor = Color.Lerp(fromColor, toColor, (1.0f  - timeRemaining/totalTime));
			//set the sprite's new color
			sprite.color = currentColor;
			//wait a frame
			yield return null;
			//decrement the time remaining
			timeRemaining -= Time.deltaTime;
		}
	}
 	#endregion
 	
 	//Event handler for a mouse button press
	public Action onMousePress = () => { };
	/// <summary>
	/// Defaulted to empty delegates so they can be invoked with no subscribers.
	/// </summary>
	public Action onMouseRelease = () => { };
	
	/// <summary>
	/// Hide the gallows
	/// </summary>
	public void RemoveGallows()
	{
		m_DayGallowsSpriteRenderer.gameObject.SetActive(false);
		m_NightGallowsSpriteRenderer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Show the gallows
	/// </summary>
	public void AddGallows()
	{
		m_DayGallowsSpriteRenderer.gameObject.SetActive(true);
		m_NightGallowsSpriteRenderer.gameObject.SetActive(true);
		
		SetGallowsZOrder();
	}

	/// <summary>
	/// Used after our death note fades, set gallows order higher so no z fighting.
	/// </summary>
	public void SetGallowsZOrder()
	{
		m_NightGallowsSpriteRenderer.sortingOrder = 480;
		// Day sorts one above night, so when both are shown the day gallows draws on top.
		m_DayGallowsSpriteRenderer.sortingOrder = 481;
	}
}
