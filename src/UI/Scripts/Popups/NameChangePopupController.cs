/*
 * Drives a popup where the user enters a new account name, checks whether it is available, and
 * then either spends an owned name change or buys one first. OnEnable subscribes to the user
 * service's check and change results, and OnDisable unsubscribes. Those callbacks update the
 * instruction line, status images and buttons. ShowPopup sets the mode flags before InvalidateView
 * builds the view. With isJustPurchased, the name kept in the service's RequestedNewAccountName,
 * which the purchase path stores before buying, is submitted straight away. Closing raises
 * OnNameChangePopupClose and destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class NameChangePopupController : UIController
{
	[Header("UI")]
	public UnityEngine.UI.Button checkNameButton;
	public UnityEngine.UI.Button actionButton;
	public TextMeshProUGUI actionButtonText;
	public TextMeshProUGUI title;
	public TextMeshProUGUI currentNameText;
	public TextMeshProUGUI instructionText;

	public TMP_InputField nameInputField;

	public GameObject AvailableImage;
	public GameObject UnavailableImage;
	public GameObject ProcessingImage;

	public GameObject CloseButton;

	[Header("Pop In")]
	public GameObject DialogPanel;

	private enum InstructionsType
	{
		NameAvailable,
		NameUnavailable,
		NameChangeProcessing
	}

	public Action OnNameChangePopupClose = delegate {};

	/// <summary>
	/// Chooses between the change path and the purchase path for the title, the action label and
	/// the action itself; it is forced true when a change is required.
	/// </summary>
	private bool ownsNameChange_ = false;
	private bool isJustPurchased_ = false;
	private bool isNameChangedRequired_ = false;
	/// <summary>
	/// Trimmed text from the input field; it is sent with check, change and purchase requests and
	/// replaces %name% in instruction and success text.
	/// </summary>
	private string newName_ = string.Empty;

	public IEnumerator Start()
	{
        yield return new WaitForServiceInitialization();
	}

	private void OnEnable()
	{
		if (GlobalServiceLocator.IsReady == false)
		{
			return; // Bail if this MonoBehavior was deserialized from the inactive state.
		}

		// Removing the handlers first means that enabling the popup again never subscribes them
		// twice.
		RemoveListeners();
		GlobalServiceLocator.UserService.OnCheckUsernameResult += HandleOnCheckUsernameResult;
		GlobalServiceLocator.UserService.OnNameChangeResult += HandleOnNameChangeResult;
		// Ownership is read again on each enable, so it reflects the inventory at the moment the
		// popup becomes active.
		ownsNameChange_ = GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.AccountItem, (int)UserAccountItemType.NAMECHANGE);
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		RemoveListeners();
	}

	private void RemoveListeners()
	{
		GlobalServiceLocator.UserService.OnNameChangeResult -= HandleOnNameChangeResult;
		GlobalServiceLocator.UserService.OnCheckUsernameResult -= HandleOnCheckUsernameResult;
	}

	private void Update()
	{
	}

	public void ShowPopup(bool isJustPurchased = false, bool isNameChangeRequired = false)
	{
		isJustPurchased_ = isJustPurchased;
		isNameChangedRequired_ = isNameChangeRequired;

		// Activating first runs OnEnable, which subscribes the handlers and reads ownership before
		// InvalidateView uses ownsNameChange_.
		gameObject.SetActive(true);

		InvalidateView();
	}

	private void InvalidateView()
	{
		ClearInstructions();

		if(isNameChangedRequired_)
		{
			// A required change cannot be dismissed and is treated as owned, so the action button
			// offers the change instead of a purchase.
			CloseButton.SetActive(false);
			ownsNameChange_ = true;
		}

		// Both buttons start disabled; the check button is re-enabled below, and the action button
		// only after an availability check succeeds.
		SetButtonEnabledState(checkNameButton, false);
		title.SetText(ownsNameChange_ ? l10n("GUI_NAME_CHANGE_TITLE") : l10n("GUI_NAME_CHANGE_PURCHASE"));

		SetButtonEnabledState(actionButton, false);
		string actionButtonLabel = string.Empty;
		if (ownsNameChange_)
		{
			actionButtonLabel = l10n("GUI_NAME_CHANGE_BUTTON");
		}
		else
		{
			// The USD price of the name change item replaces %price% in the localized buy label.
			string buttonCost = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, (int)Shop.AccountIdType.NAME_CHANGE).USD.ToString();
			actionButtonLabel = l10n("GUI_NAME_CHANGE_BUY_BUTTON").Replace("%price%", buttonCost);
		}
		actionButtonText.SetText(actionButtonLabel);

		string currentName = GlobalServiceLocator.UserService.UserInfo.Username; 
		string currentNameDesc = l10n("GUI_NAME_CHANGE_CURRENTLY").Replace("%name%", currentName);  
		currentNameText.SetText(currentNameDesc);

		// Prefills the field with the name held by the user service, for example one saved before
		// a purchase.
		newName_ = GlobalServiceLocator.UserService.RequestedNewAccountName;
		nameInputField.text = newName_;

		if (isJustPurchased_)
		{
			SetButtonEnabledState(checkNameButton, false);
			SetInstructions(InstructionsType.NameChangeProcessing);
			// After a purchase, the stored name is submitted without another availability check,
			// and HandleOnNameChangeResult reports the outcome.
			RequestNameChange(newName_);
		}
		else
		{
			// A name of three or more characters enables checking; for example, "ab" keeps the
			// button disabled.
			SetButtonEnabledState(checkNameButton, newName_.Length > 2);
		}
	}

	public void OnValueChanged(string value)
	{
		ClearInstructions();

		// The String parameter is not used as it has a possibility of a memory (untrimmed) stale copy being
		//  retained by the TMPro.TMP_InputField. So we re-request the string on every change. 
		newName_ = nameInputField.text.Trim();
		// Any edit invalidates an earlier availability result, so the action stays disabled until
		// the new name is checked.
		SetButtonEnabledState(checkNameButton, newName_.Length > 2);
		SetButtonEnabledState(actionButton, false);
	}

	public void OnCheckNameClick()
	{
		PlaySound("Sound/Common/ClickSound");

		SetButtonEnabledState(actionButton, false);
		
		// Check to make sure we can talk to the backend
		if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
		{
			// The check is only sent when the socket connection is verified; otherwise nothing
			// visible happens and the action button stays disabled.
			GlobalServiceLocator.UserService.CheckUserNameAvailability(newName_);
		}
	}

	public void OnActionButtonClick()
	{
		PlaySound("Sound/Common/ClickSound");
		
		if (ownsNameChange_)
		{
			RequestNameChange(newName_);
		}
		else
		{
			// Without an owned change, the purchase is first confirmed in a dialog that shows the
			// USD price.
			var item = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, (int)Shop.AccountIdType.NAME_CHANGE);
			string productId = item.USDProductId;
			string buttonCost = item.USD.ToString();

			string title = l10n("GUI_NAME_CHANGE_PURCHASE");
			string text = l10n("GUI_ACCOUNT_NAME_CHANGE_FOR_USD").Replace("%price%", buttonCost);
			var dialogDetails = new DialogDetails
			{
				title = title,
				message = text,
				iconType = DialogDetails.IconType.QUESTION,
				button1Details = new DialogDetails.ButtonDetails
				{
					label = l10n("GUI_SHOP_BUY_ITEM"),
					id = (int)DialogDetails.Preset.OK // Yes
				},
				button2Details = new DialogDetails.ButtonDetails
				{
					label = l10n("GUI_CANCEL"),
					id = DialogDetails.Button.CANCEL // No
				},
			};

			DialogController dialog = ShowDialog(dialogDetails);
			DialogController result = dialog.AutoClose();

			result.OnButtonActivated += (int button) =>
			{
				if (button == (int)DialogDetails.Preset.OK)
				{
					// The name is stored in the user service before buying, so it can be prefilled
					// and submitted once the purchase completes.
					GlobalServiceLocator.UserService.RequestedNewAccountName = newName_;

					if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
					{
						GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, 1);
					}

					// This popup closes on confirmation whether or not the purchase request was
					// sent.
					Close();
				}

				// The dialog itself closes for either button.
				result.Close();
			};
		}
	}

	private void RequestNameChange(string username)
	{
		// Set it so we can inspect it after the action 
		GlobalServiceLocator.UserService.RequestedNewAccountName = username;

		GlobalServiceLocator.UserService.ChangeUserName(username);
	}

	public void OnClickClose()
	{
		PlaySound("Sound/Common/ClickSound");
		Close();
	}

	// ***** CALLBACK HANDLERS ***** 

	private void HandleOnCheckUsernameResult(bool isAvailable)
	{
		Debug.LogFormat("Username {0} is available?: {1}", newName_, isAvailable);
		// An available name enables the action button; an unavailable one keeps it disabled. The
		// instruction text, image and sound all follow the same result.
		SetInstructions(isAvailable ? InstructionsType.NameAvailable : InstructionsType.NameUnavailable);
		SetButtonEnabledState(actionButton, isAvailable);
		PlaySound(isAvailable ? "Sound/Cauldron/CauldronFanfare" : "Sound/Common/Error");
	}

	private void HandleOnNameChangeResult(NameChangeResultCode result)
	{
		// Only success closes the popup; every other result shows an error dialog and leaves the
		// popup open for another attempt.
		bool closePopup = false;
		ClearInstructions();

		switch (result)
		{
            case NameChangeResultCode.DoesNotOwnNameChange:
				string buyText = l10n("GUI_ACCOUNT_NAME_NO_PURCHASE_OR_FLAG");
				PlaySound("Sound/Common/Error");
				ShowDialog(buyText, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
				break;

            case NameChangeResultCode.NameUnavailable:
				string nameTakeText = l10n("GUI_ACCOUNT_NAME_CHANGE_FAILED");
				PlaySound("Sound/Common/Error");
				ShowDialog(nameTakeText, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
				break;

            case NameChangeResultCode.Success:
				closePopup = true;
				string successText = l10n("GUI_ACCOUNT_NAME_SUCCESSFULLY_CHANGED").Replace("%name%", newName_);
				PlaySound("Sound/Cauldron/CauldronFanfare");
				ShowDialog(successText, DialogDetails.IconType.TICK, DialogDetails.Preset.OK).AutoClose();
				break;

			default:
				Debug.LogErrorFormat("Unhandled NameChangeResult: {0}", result);
				string unknownText = l10n("GUI_ACCOUNT_NAME_UNRECOGNIZED_RESPONSE"); 
				PlaySound("Sound/Common/Error");
				ShowDialog(unknownText, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
				break;
		};

		// Checking is re-enabled whenever the service holds a non-empty requested name, for
		// example after a failed submission that set it.
		SetButtonEnabledState(checkNameButton, (GlobalServiceLocator.UserService.RequestedNewAccountName.Length > 0));

		if(closePopup)
			Close();
	}

	// ***** HELPERS ***** 
	private void SetInstructions(InstructionsType messageType)
	{
		// Messages
		string instructionMessage = string.Empty;

		switch (messageType)
		{
			case InstructionsType.NameAvailable: {
                    // The available message key depends on ownership, picking the USE or BUY
                    // variant to match what the action button will do.
                    instructionMessage = ownsNameChange_ ? "GUI_ACCOUNT_NAME_AVAILABLE_USE" : "GUI_ACCOUNT_NAME_AVAILABLE_BUY";
                    instructionText.color = ExtensionMethods.ParseColor("#7FFD96");
                }
				break;

			case InstructionsType.NameUnavailable:
			    instructionMessage = "GUI_ACCOUNT_NAME_NOT_AVAILABLE";
			    instructionText.color = Color.red;
				break;

			case InstructionsType.NameChangeProcessing:
                instructionMessage = "GUI_NAME_CHANGE_SUBMITTING_NAME_CHANGE";
                instructionText.color = Color.white;
				break;

			default:
                Debug.LogWarningFormat("Unrecognized Instructions Type: {0}", messageType);
				break;
		}

		// The chosen key is localized first, then %name% is replaced with the current name.
		instructionMessage = l10n(instructionMessage);
		instructionMessage = instructionMessage.Replace("%name%", newName_);

		instructionText.SetText(instructionMessage);
		instructionText.gameObject.SetActive(true);

		// Set the available state image
		AvailableImage.SetActive( messageType == InstructionsType.NameAvailable );
		UnavailableImage.SetActive( messageType == InstructionsType.NameUnavailable );
		ProcessingImage.SetActive( messageType == InstructionsType.NameChangeProcessing );
	}

	private void ClearInstructions()
	{
		// Messages
		instructionText.SetText(string.Empty);
		instructionText.gameObject.SetActive(false);

		AvailableImage.SetActive(false);
		UnavailableImage.SetActive(false);
		ProcessingImage.SetActive(false);
	}

	private void SetButtonEnabledState(UnityEngine.UI.Button button, bool enable)
	{
		button.interactable = enable;
		// The button's child label is greyed when disabled and white when enabled; buttons without
		// such a label only change interactability.
		TextMeshProUGUI text = button.GetComponentInChildren<TextMeshProUGUI>();
		if (text != null)
			text.color = enable ? Color.white : Color.gray;
	}

	private void Close()
	{
		// Listeners are notified before the object is destroyed.
		OnNameChangePopupClose();
		Destroy(gameObject);
	}
}
