using System.Collections;
using TMPro;
using UnityEngine;

public class TooltipView : MonoBehaviour
{
	/// <summary>
	/// This is the UI element in which the Tooltip will be clamped to.
	/// </summary>
	public RectTransform ParentRectTransform;

	public static TooltipView Instance
	{
		get
		{
			// Found lazily, so callers work even before this object's Awake has run. The result is
			// null when no TooltipView is in the scene.
			if (m_instance == null)
			{
				m_instance = GameObject.FindObjectOfType<TooltipView>();
			}
			return m_instance;
		}
	}

	public bool IsShown { get { return m_isShown;} }

	public bool IsActive { get { return gameObject.activeSelf;} }

	private CanvasGroup m_canvasGroup;
	private CanvasGroupFader m_canvasGroupFader;
	static private TooltipView m_instance;
	private bool m_isShown = false;
	private Coroutine m_autoFadeoutCoroutine;

	public TextMeshProUGUI tooltipText;

	/// <summary>
	/// Setting m_instance first means the Instance checks in InitializeTooltip never trigger a
	/// scene search.
	/// </summary>
	private void Awake()
	{
		// DEV NOTE: Do NOT call TooltipView.Instance in this method.
		m_instance = this;

		// DEV NOTE: Good idea to set Instance BEFORE calling InitializeTooltip()
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_canvasGroupFader = GetComponent<CanvasGroupFader>();

		InitializeTooltip();
	}

	/// <summary>
	/// Hide the current Tooltip immediately.
	/// </summary>
	public void InitializeTooltip()
	{
		// hide by deactivating GameObject
		if (Instance != null && gameObject.activeInHierarchy && gameObject.activeSelf)
		{
			// snap hide
			m_canvasGroupFader.FadeOutInstantly();
			gameObject.SetActive(false);
			m_isShown = false;
		}
	}

	private IEnumerator Start ()
	{
		// The game service is read only after services report ready, so subscribing earlier would
		// not be possible.
		yield return new WaitForServiceInitialization();
		// Listen for game phase changes so that Tooltip will close during game phase change
		GlobalServiceLocator.GameService.OnGamePhaseChanged += HandleServerOnGamePhaseChanged;
	}

	private void OnDestroy()
	{
		GlobalServiceLocator.GameService.OnGamePhaseChanged -= HandleServerOnGamePhaseChanged;
	}

	void HandleServerOnGamePhaseChanged ()
	{
		HideTooltipInstantly();
	}
	
	/// <summary>
	/// Displays a Tooltip with a certain text message at a 
	/// Vector3 position in world space.
	/// </summary>
	public void ShowTooltip(string text, Vector3 pos)
	{
		if (Instance != null )
		{
			// Stops the previous auto-hide timer so an older show cannot hide this newer one
			// early.
			if (m_autoFadeoutCoroutine != null)
			{
				StopCoroutine( m_autoFadeoutCoroutine );
				m_autoFadeoutCoroutine = null;
			}

			//Position and set the canvasGroup to make it visible for fading.
			if( tooltipText.text != text )
			{
				tooltipText.SetText(text);
			}

			transform.position = pos;
			// Clamping has to follow the position assignment, because it works on the resulting
			// localPosition.
			ClampToWindow();

			//Turn it on notifying CanvasGroupFader to fade in.
			gameObject.SetActive(true);

			//Make it the last sibling so that it is drawn in front
			//which gives the illusion of being Top Most.
			//In case the Tooltip object's parent contains movie clips (i.e. arrow hints),
			//we want to make sure the Tooltip always draws in front of them.
			transform.SetAsLastSibling();

			//Reset the alpha of the canvasGroup so that when the fader tries
			//to SHOW the tooltip, it doesn't smartly turn out to just fade
			//out to 0 which would be bad.
			m_canvasGroup.alpha = 0;
			
			// Fades in only when coming from hidden. A repeat call while shown snaps straight to
			// full alpha, so moving between triggers does not flicker.
			if (!m_isShown)
			{
				m_canvasGroupFader.FadeIn(0.5f);
			}
			else
			{
				m_canvasGroupFader.FadeInInstantly();
			}
			
			m_isShown = true;

			// Each show restarts the 4-second fallback hide.
			m_autoFadeoutCoroutine = StartCoroutine( StartTimerToAutoFadeout() );
		}
	}

	private void ClampToWindow()
	{
		if (Instance == null)
		{
			return;
		}

		if (ParentRectTransform != null)
		{
			// NOTE: Not using Mathf.Clamp Vector3 because we don't need a z clamp.
			RectTransform tooltipRectTransform = GetComponent<RectTransform>();
			Vector3 pos = tooltipRectTransform.localPosition;
			// minPos and maxPos are how far the pivot may move before the tooltip's edge passes
			// the parent's edge. For example, a parent spanning x -400..400 and a tooltip spanning
			// -50..50 give an x range of -350..350.
			Vector3 minPos = ParentRectTransform.rect.min - tooltipRectTransform.rect.min;
			Vector3 maxPos = ParentRectTransform.rect.max - tooltipRectTransform.rect.max;
			
			pos.x = Mathf.Clamp( tooltipRectTransform.localPosition.x, minPos.x, maxPos.x );
			pos.y = Mathf.Clamp( tooltipRectTransform.localPosition.y, minPos.y, maxPos.y );
			
			tooltipRectTransform.localPosition = pos;
		}
		else
		{
			Debug.LogWarning("TooltipView ParentRectTransform is null. Have you set the ParentRectTransform property in the scene?");
		}
	}
	
	/// <summary>
	/// Fades the Tooltip out and turns it off on completion.
	/// </summary>
	public void HideTooltip()
	{
		// Avoid direct access to local instance field
		if (Instance != null && gameObject.activeInHierarchy && gameObject.activeSelf)
		{
			m_canvasGroupFader.FadeOut(1f);
			gameObject.SetActive(false);
			m_isShown = false;
		}
	}
	
	/// <summary>
	/// Hide the tooltip ( tween alpha not applied! Instant hide ).
	/// </summary>
	public void HideTooltipInstantly()
	{
		// Avoid direct access to local instance field
		if (Instance != null && gameObject.activeInHierarchy && gameObject.activeSelf)
		{
			m_canvasGroupFader.FadeOutInstantly();
			gameObject.SetActive(false);
			m_isShown = false;
		}
	}

	/// <summary>
	/// Fade the tooltip after some time has elapsed.
	/// This is only a fall back in case the trigger gets skipped
	/// which CAN happen.
	/// </summary>
	IEnumerator StartTimerToAutoFadeout()
	{
		yield return new WaitForSeconds(4f);
		HideTooltip();
	}
}
