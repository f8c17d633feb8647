/*
 * Shows the reward from a friend referral. Load hides every section, then maps the award's numeric
 * type either to a town-point amount alone or to the amount plus one fixed shop item. The item
 * preview is an LWF animation when the item names one, and otherwise the item's first image; the
 * loading text is hidden once either finishes loading asynchronously. The unlocked label is filled
 * from a localized template whose %item% placeholder takes the points text or the item name.
 */
using TMPro;
using static SalemLWF;
using UnityEngine.UI;
using UnityEngine;
 
public class ReferAFriendPopupController : UIController {
	/* STATIC */

	private enum AwardType
	{
        /// <summary>
        /// Internal award kinds. LoadAward maps each one to a fixed shop category and item id.
        /// </summary>
        GrimLobbyIcon = 1,
        FishPet = 2,
        GrimReaperSkin = 3,
	}


	/* PUBLIC MEMBERS */

	[Header("Game Object Containers")]
	public GameObject TownPointContainer;
	public GameObject ItemContainer;
	public GameObject UnlockedContainer;
	public GameObject LoadingTextContainer;
	public GameObject PlusSignContainer;
	public RectTransform CloseButtonRect;

	[Header("Text Labels")]
	public TextMeshProUGUI TownPointAwardText;
	public TextMeshProUGUI UnlockedText;

	[Header("LWF")]
	public RectTransform LWFContainer;
	public SalemLWF.FitBehavior LWFFitBehavior;

	[Header("Image")]
	public Image ItemImage;


	/* PRIVATE MEMBERS */

	private GameObject LWF;




	// Use this for initialization
	void Start () {

	}

	/// <summary>
	/// Award types 1 and 8 show points only. Types 2 and 7 add the lobby icon, 3 and 6 the pet, and
	/// 4 and 5 the skin. Any other value logs a warning and leaves every section hidden.
	/// </summary>
	public void Load (FriendReferralAward friendReferralAward) {

		TownPointContainer.SetActive(false);
		ItemContainer.SetActive(false);
		UnlockedContainer.SetActive(false);
		LoadingTextContainer.SetActive(false);

		int awardType = friendReferralAward.AwardType;
		int townPointAmount = friendReferralAward.TownPointsAwarded;

		switch(awardType)
		{
			case 1:
			case 8:
				DisplayCurrencyAwarded(townPointAmount);
				break;

			case 2:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.GrimLobbyIcon);
				break;

			case 3:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.FishPet);
				break;

			case 4:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.GrimReaperSkin);
				break;

			case 5:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.GrimReaperSkin);
				break;

			case 6:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.FishPet);
				break;

			case 7:
				DisplayCurrencyAwarded(townPointAmount);
				LoadAward(AwardType.GrimLobbyIcon);
				break;

			default:
				Debug.LogWarningFormat("Unrecognized awardType: {0}", awardType);
				break;
		}
	}

	/// <summary>
	/// Hides the plus sign and shows the point count. The unlocked text becomes the points phrase:
	/// for example, 50 fills %amount% in GUI_RAFTOWN_POINTS_AWARD, and that phrase then fills
	/// %item%.
	/// </summary>
	private void DisplayCurrencyAwarded(int currencyAwarded)
	{
		PlusSignContainer.SetActive(false);
		TownPointContainer.SetActive(true);
		TownPointAwardText.SetText(currencyAwarded.ToString());
		UnlockedContainer.SetActive(true);

		string unlocked = l10n("GUI_RAFUNLOCKED");
		string amountPointsString = l10n("GUI_RAFTOWN_POINTS_AWARD").Replace("%amount%", currencyAwarded.ToString());

		UnlockedText.SetText(unlocked.Replace("%item%", amountPointsString));
	}

	/// <summary>
	/// Runs after DisplayCurrencyAwarded, so it shows the plus sign again and replaces the unlocked
	/// text with the item name, or with an empty string when no item is found.
	/// </summary>
	private void LoadAward(AwardType award)
	{
		LoadingTextContainer.SetActive(true);

		Shop.CommonItemData item;
		switch(award)
		{
			case AwardType.GrimReaperSkin:
				item = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Character, 34);
				break;

			case AwardType.GrimLobbyIcon:
				item = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.LobbyIcon, 9);
				break;

			case AwardType.FishPet:
				item = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Pet, 23);
				break;

			default:
				item = null;
				break;
		}

		ItemContainer.SetActive(true);
        LWFContainer.gameObject.SetActive(false);
        ItemImage.gameObject.SetActive(false);

        if (item != null && !string.IsNullOrEmpty(item.PreviewLWFName))
		{
            LWFContainer.gameObject.SetActive(true);

            // Stored in the field so that the promise callback can apply the item's fit behaviour
            // once the animation has loaded.
            LWFFitBehavior = item.PreviewFitBehavior;

			this.LWF = new GameObject(item.Name, typeof(RectTransform));
			this.LWF.GetComponent<RectTransform>().SetParent(LWFContainer, false);
			LWFLoader loader = this.LWF.AddComponent<LWFLoader>();
			loader.Load(item.PreviewLWFName + "/" + item.PreviewLWFAnimation, LWFObject.RendererType.MeshWithStencil, true, true, true);

			loader.GetPromise().Then(() => {
				loader.LWF.FitToTransformBehavior = LWFFitBehavior;
				loader.LWF.FitToTransform = LWFContainer;
				LoadingTextContainer.SetActive(false);
			});
		}
		else if (item != null && item.Images.Count > 0)
		{
			// The image starts fully transparent and turns white only when its sprite is assigned,
			// so nothing shows while the sprite loads.
			ItemImage.color = new Color(1f, 1f, 1f, 0f);
			ItemImage.gameObject.SetActive(true);
			CreateSprite(item.Images[0]).Then(delegate(Sprite sprite)
			{
				ItemImage.sprite = sprite;
				ItemImage.preserveAspect = true;
				ItemImage.color = Color.white;
				LoadingTextContainer.SetActive(false);
			});
		}

		PlusSignContainer.SetActive(true);
		UnlockedContainer.SetActive(true);

		string itemNameString = l10n("GUI_RAFUNLOCKED");
		UnlockedText.SetText(itemNameString.Replace("%item%", item != null ? item.Name : string.Empty));
	}

	private void Close()
	{
		Destroy(gameObject);
	}

	/***************************
	 * 
	 * Events
	 * 
	 * *************************/

	public void OnClickClose()
	{
		PlaySound("Sound/Common/ClickSound");
		Close();
	}

}
