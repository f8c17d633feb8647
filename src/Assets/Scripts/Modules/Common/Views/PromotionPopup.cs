/*
 * Shows a promotion popup in several stages. ShowPromotion loads the promotion's XML text, and
 * HandleXmlLoaded localizes and deserializes it, then hands it to the XmlAssetLoader. Each asset
 * load or failure moves the preload bar forward. When every asset is done, the price, discount and
 * time tokens are filled in and the assets are shown. Update then counts the offer down once a
 * second, and a "buy" activation is refused once the time has run out. An eligible purchase result
 * from the shop closes the popup.
 */
using RSG;
using TMPro;
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[RequireComponent(typeof(XmlAssetLoader))]
public class PromotionPopup : UIController
{
	public PreloadBar preloadBar;

	protected IPromotionService.PromotionDetails promoDetails;
	protected IPromotionService.PromotionInfo promoInfo;
	protected PromotionXml promoXml;

	private XmlAssetLoader xmlAssetLoader_;
	protected XmlAssetLoader xmlAssetLoader
	{
		get 
		{
			if (xmlAssetLoader_ == null) 
			{
				xmlAssetLoader_ = GetComponent<XmlAssetLoader>();
			}
			return xmlAssetLoader_;
		}
	}

    private float originalCountdownTime = 0.0f;
    private float totalCountdownTime = 0.0f;

	public void ShowPromotion( IPromotionService.PromotionDetails details )
	{
		this.promoDetails = details;
		this.promoInfo = GlobalServiceLocator.PromotionsService.GetPromotionInfo(details.PromotionId);

        originalCountdownTime = promoDetails.DurationSeconds;

		preloadBar.gameObject.SetActive(true);
		preloadBar.SetProgress(0f, 1f, false);

		GetText(this.promoInfo.file).Then(str => {
			this.HandleXmlLoaded(str);
		});

		// Removing before adding keeps the handler from being subscribed twice if ShowPromotion is
		// called again. OnDestroy removes it when the popup closes.
		RemoveListeners();
		GlobalServiceLocator.ShopService.OnProductPurchaseResult += HandleOnProductPurchaseResult;
	}

	void OnDestroy() 
	{
		RemoveListeners();
	}

	void RemoveListeners() 
	{
		GlobalServiceLocator.ShopService.OnProductPurchaseResult -= HandleOnProductPurchaseResult;
	}

	void HandleOnLoad(XmlAssetLoader.XmlAssetEventData loadEventData)
    {
        HandleAssetProgress();
    }

	void HandleOnFail(XmlAssetLoader.XmlAssetEventData loadEventData)
    {
        HandleAssetProgress();
    }

    void HandleAssetProgress()
    {
        Debug.LogFormat("Loaded {0} of {1} assets ({2} Failed)", xmlAssetLoader.LoadedCount, xmlAssetLoader.TotalCount, xmlAssetLoader.FailedCount);
        // Failed assets count as finished here, so the popup still opens when some assets fail.
        // For example, 5 loaded and 1 failed out of 6 completes loading.
        if (xmlAssetLoader.LoadedCount + xmlAssetLoader.FailedCount == xmlAssetLoader.TotalCount)
        {
            xmlAssetLoader.UpdateTextToken("{TIME_SHORT}", TimeUtils.ConvertToHMS(promoDetails.DurationSeconds), false);
            xmlAssetLoader.UpdateTextToken("{PRICE}", StringUtils.GetCurrencyString(promoXml.usd, promoDetails.Discount), false);
            xmlAssetLoader.UpdateTextToken("{FULL_PRICE}", StringUtils.GetCurrencyString(promoXml.usd), false);
            xmlAssetLoader.UpdateTextToken("{DISCOUNT_PERCENT}", StringUtils.ToPercent(promoDetails.Discount), false);

            // The countdown starts only now; until then it is 0, which Update ignores.
            totalCountdownTime = originalCountdownTime;

            xmlAssetLoader.ShowAllAssets();
            preloadBar.gameObject.SetActive(false);

			// The laid-out elements are scaled to 0.90.
			xmlAssetLoader.ScaleAndPositionElements(0.90f, false);
        }

        // This runs for every load or fail event, even after the bar has been hidden.
        preloadBar.SetProgress(xmlAssetLoader.LoadedCount, xmlAssetLoader.TotalCount, true);
    }

    void Update()
    {
        // The countdown ticks only while time remains and every asset has loaded.
        if (totalCountdownTime > 0 && xmlAssetLoader != null && xmlAssetLoader.LoadedCount == xmlAssetLoader.TotalCount)
        {
            // The text is rewritten only when the whole-second value changes. Example: 3.02 minus
            // 0.05 gives 2.97, so 3 becomes 2 and the token is updated. At any value below 1 the
            // time is set to 0 and the expired text is shown.
            int oldValue = ((int)totalCountdownTime);
            totalCountdownTime -= Time.deltaTime;

            int newValue = (int)totalCountdownTime;
            if (newValue < 1)
            {
                totalCountdownTime = 0;
                xmlAssetLoader.UpdateTextToken("{TIME_SHORT}", l10n("GUI_OFFER_EXPIRED"), alwaysUpdateFromOriginalText:true);
            }
            else if (oldValue != (newValue))
            {
                // These updates pass true for alwaysUpdateFromOriginalText, while the first fill
                // in HandleAssetProgress passes false.
                xmlAssetLoader.UpdateTextToken("{TIME_SHORT}", TimeUtils.ConvertToHMS(newValue), alwaysUpdateFromOriginalText:true);
            }
        }
    }

    void HandleXmlAssetActivation(XmlAssetLoader.XmlAssetEventData eventData)
    {
        string action = (string)eventData.assetEvent.action;
        if (action == "close")
        {
            PlaySound("Sound/Common/ClickSound");
            Close();
        }
        else if (action == "buy")
        {
            PlaySound("Sound/Common/ClickSound");

            // Less than one second left counts as expired, which matches the point where Update
            // shows the expired text.
            if (totalCountdownTime < 1)
            {
                // Offer Expired!
                Debug.Log("Offer Expired! Cannot purchase.");
                PlaySound("Sound/Common/Error");

                string title = l10n("GUI_FLUMMERY");
                string message = l10n("GUI_OFFER_HAS_EXPIRED");

                ShowDialog(title, message, DialogDetails.IconType.DEFAULT, DialogDetails.Preset.OK).AutoClose();
            }
            else
            {
                Debug.Log("Handle Purchase");

				// The purchase is only sent when the socket connection check passes; otherwise the
				// click does nothing more.
				if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
				{
					// Buy the Promo!
					GlobalServiceLocator.ShopService.PurchasePromo(promoDetails.ProductId, 1);
				}
            }
        }
    }

	void HandleXmlLoaded( string str ) 
	{
		Debug.LogFormat("[Promotion Popup Init] - {0} - Completed", promoInfo.file);

		XmlDocument doc = new XmlDocument();
        doc.LoadXml(str);

        // Localization runs on the XML document before it is deserialized, so the PromotionXml
        // already holds localized values.
        GlobalServiceLocator.LocalizationService.LocalizeXML(doc);

		promoXml = doc.Deserialize<PromotionXml>();

		// The listeners are added only after the XML is parsed, right before Load, so events
		// arrive while promoXml is already set.
		xmlAssetLoader.OnLoad.AddListener(HandleOnLoad);
        xmlAssetLoader.OnFail.AddListener(HandleOnFail);
        xmlAssetLoader.OnActivate.AddListener(HandleXmlAssetActivation);

		xmlAssetLoader.Load(promoXml);
	}

	void HandleOnProductPurchaseResult(ProductPurchaseResult result)
	{
		switch (result.Code)
		{
			case ProductPurchaseResult.ResultCode.Eligible:
			// A promo-sourced result closes at once. Any other source closes only if one of its
			// items has type 98.
			if (result.Source == ProductPurchaseResult.ResultSource.Promo) 
			{
				Close();
			}
			else 
			{
				foreach (ProductItem item in result.Items) 
				{
					if (item.Type == 98) 
					{
						Close();
						break;
					}
				}
			}
			break;
		}
	}

	public void Close()
	{
		// Destroying the object triggers OnDestroy, which removes the shop listener.
		Destroy(gameObject);
	}

	/// <summary>
	/// Deserialized from the root element "Promotion". usd is the base price: {PRICE} is built from
	/// it with the discount applied, and {FULL_PRICE} without.
	/// </summary>
	[XmlRoot("Promotion")]
    public class PromotionXml : XmlAsset.AssetList
    {
        [XmlElement("id")]
        public int id {get; set;}

        [XmlElement("USD")]
        public float usd {get; set;}

		[XmlElement("Name")]
        public string name {get; set;}
    }
}
