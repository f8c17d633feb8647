/*
 * Shows a dialog described by a DialogDetails value. Show first hides every optional element and
 * clears old click listeners, then turns back on the title, icon and the up to three buttons that
 * the details supply, plus the close button. A click plays a sound and passes the button's id to
 * OnButtonActivated. AutoClose adds Close to that callback, so any click destroys the dialog.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogController : UIController
{
	public TextMeshProUGUI title;
	public TextMeshProUGUI message;
	public Image iconImage;
	public Sprite iconError;
	public Sprite iconInfo;
	public Sprite iconQuestion;
	public Sprite iconWarning;
	public Sprite iconTick;
	public Sprite iconDefault;

	public Button button1;
	public Button button2;
	public Button button3;
	public Button buttonClose;

	public TextMeshProUGUI button1Text;
	public TextMeshProUGUI button2Text;
	public TextMeshProUGUI button3Text;

	/// <summary>
	/// Starts as an empty lambda, so invoking it with no external subscribers does not throw;
	/// callers add handlers with +=.
	/// </summary>
	public Action<int> OnButtonActivated = a => { };

	private void Start()
	{
		PreloadSounds(new string[] { "Sound/Common/ClickSound" });
	}

	public void Show(DialogDetails details)
	{
		gameObject.SetActive(true);
		// Clearing listeners before adding new ones stops repeated Show calls on the same instance
		// from stacking duplicate handlers on a button.
		RemoveListeners();

		if(iconImage != null) iconImage.gameObject.SetActive(false);
		if(title != null) title.transform.parent.gameObject.SetActive(false);
		if(button1 != null) button1.gameObject.SetActive(false);
		if(button2 != null) button2.gameObject.SetActive(false);
		if(button3 != null) button3.gameObject.SetActive(false);
		if(buttonClose != null) buttonClose.gameObject.SetActive(false);

		if(details.title != string.Empty && title != null)
		{
			title.transform.parent.gameObject.SetActive(true);
			title.text = details.title;
		}
		message.text = details.message;
		
		// A supplied sprite wins over iconType. Unity's bool conversion of an Object is false for
		// null or destroyed sprites. Without a sprite, NONE and CUSTOM leave the icon hidden.
		if(details.iconImage)
		{
			if(iconImage != null)
			{
				iconImage.gameObject.SetActive(true);
				iconImage.sprite = details.iconImage;
			}
		}
		else if(iconImage != null && details.iconType != DialogDetails.IconType.NONE && details.iconType != DialogDetails.IconType.CUSTOM)
		{
			iconImage.gameObject.SetActive(true);
			switch(details.iconType)
			{
				case DialogDetails.IconType.ERROR:
					iconImage.sprite = iconError;
					break;
					
				case DialogDetails.IconType.INFORMATION:
					iconImage.sprite = iconInfo;
					break;
					
				case DialogDetails.IconType.QUESTION:
					iconImage.sprite = iconQuestion;
					break;
					
				case DialogDetails.IconType.WARNING:
					iconImage.sprite = iconWarning;
					break;

				case DialogDetails.IconType.TICK:
					iconImage.sprite = iconTick;
					break;
					
				// Any icon type not listed above shows iconDefault.
				default:
					iconImage.sprite = iconDefault;
					break;
			}	
		}

		if(details.button1Details != null && button1 != null)
		{
			// A localization key takes priority over the plain label; the label is used only when
			// the key is null or empty.
			if(!string.IsNullOrEmpty(details.button1Details.localizationKey))
			{
				button1Text.text = GlobalServiceLocator.LocalizationService.GetLocalizedString(details.button1Details.localizationKey);
			}
			else
			{
				button1Text.text = details.button1Details.label;
			}
			button1.gameObject.SetActive(true);
			// The lambda reads button1Details.id when the click happens, through the captured
			// details.
			button1.onClick.AddListener(() => HandleButtonClicked(details.button1Details.id));
		}

		if(details.button2Details != null && button2 != null)
		{
			if(!string.IsNullOrEmpty(details.button2Details.localizationKey))
			{
				button2Text.text = GlobalServiceLocator.LocalizationService.GetLocalizedString(details.button2Details.localizationKey);
			}
			else
			{
				button2Text.text = details.button2Details.label;
			}
			button2.gameObject.SetActive(true);
			button2.onClick.AddListener(() => HandleButtonClicked(details.button2Details.id));
		}

		if(details.button3Details != null && button3 != null)
		{
			if(!string.IsNullOrEmpty(details.button3Details.localizationKey))
			{
				button3Text.text = GlobalServiceLocator.LocalizationService.GetLocalizedString(details.button3Details.localizationKey);
			}
			else
			{
				button3Text.text = details.button3Details.label;
			}
			button3.gameObject.SetActive(true);
			button3.onClick.AddListener(() => HandleButtonClicked(details.button3Details.id));
		}

		if(buttonClose != null) 
		{
			buttonClose.gameObject.SetActive(true);
			// The close button always reports the fixed id 2, whatever ids the configured buttons
			// carry.
			buttonClose.onClick.AddListener(() => HandleButtonClicked(2));
		}
		
		// Runs after message.text is assigned, so it works on the text just shown.
		TMPUtils.LinkifyTMPTextField(message);
	}

	private void HandleButtonClicked(int buttonId)
	{
		PlaySound("Sound/Common/ClickSound");
		OnButtonActivated(buttonId);
	}

	private void RemoveListeners()
	{
		if(button1 != null) button1.onClick.RemoveAllListeners();
		if(button2 != null) button2.onClick.RemoveAllListeners();
		if(button3 != null) button3.onClick.RemoveAllListeners();
		if(buttonClose != null) buttonClose.onClick.RemoveAllListeners();
	}

	public DialogController AutoClose()
	{
		// The Close handler is appended after any handlers already added, so those run before the
		// dialog is destroyed.
		OnButtonActivated += (id) => Close();
		return this;
	}

	public void Close()
	{
		RemoveListeners();
		Destroy(gameObject);
	}
}
