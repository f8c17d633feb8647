/*
 * Shows a short-lived notification with a title and body, and plays a sound chosen by its type. It
 * destroys itself when the attached PopupTimer finishes, unless the pointer is over it, in which
 * case the countdown restarts. ShowPopup must run first: it stores the data the action button
 * later reads, activates the object and starts the timer with a completion handler. The action
 * button opens the friend chat by id for chat messages and the notification list for every other
 * type, then closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NotificationToasterController : UIController, IPointerEnterHandler, IPointerExitHandler
{
	public int SecondsToDisplayToaster = 5;

	private bool timerStopped = false; // should not close

	[Header("UI")]
	public UnityEngine.UI.Button ActionButton;
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Content;
	public GameObject CloseButton;
    public PopupTimer popupTimer;

	private RectTransform m_rect ;
	private ToasterData m_toasterData ;

	private void Start ()
	{
	}

	protected void OnDestroy()
	{
		StopAllCoroutines();  
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	{ 
		timerStopped = true; 
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		timerStopped = false;
	}

	public void ShowPopup(ToasterData toasterData)
	{
		if ( GlobalServiceLocator.ApplicationService.IsMobilePlatform )
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			if ( rect != null )
			{
				// On mobile the current scale is multiplied, so a scale of 1 becomes 1.75.
				rect.localScale = rect.localScale * 1.75f;
			}
		}

		m_toasterData = toasterData;

		// Layout
		Title.SetText( m_toasterData.Title );
		Content.SetText( m_toasterData.Content );
		
		gameObject.SetActive(true);

        popupTimer.Seconds = SecondsToDisplayToaster;
        // The completion handler decides between closing and restarting, based on whether the
        // pointer is over the toaster.
        popupTimer.OnCountdownComplete += HandleOnCountdownComplete;

		if (toasterData.ToasterType ==  ToasterData.ToasterDataType.FriendChatMessage)
		{
			PlaySound("Sound/Common/ChatboxSound");
        }
		else
		{
			PlaySound("Sound/Cauldron/Ding");
		}
    }
    
    private void HandleOnCountdownComplete()
    {
		if (!timerStopped)
		{
			Close();
		}
		else
		{
			// Start again
			popupTimer.Seconds = SecondsToDisplayToaster;
		}
	}

	public void HandleClickActionButton()
	{
		PlaySound("Sound/Common/ClickSound");

		// Handle action based on the ToasterDataType
		switch (m_toasterData.ToasterType)
		{
			case ToasterData.ToasterDataType.FriendChatMessage:

				// Open Friend Chat
				GlobalServiceLocator.FriendService.RequestShowChat( m_toasterData.Id );

				break;

			default:

				// Open Notifications
				GlobalServiceLocator.FriendService.RequestShowNotifications( );

				break;
		}
		
		Close();
	}

	public void HandleClickClose()
	{
		PlaySound("Sound/Common/ClickSound");
		Close();
	}

	private void Close()
	{
		StopAllCoroutines();

		Destroy(gameObject);
	}
}
