/*
 * Fills a prize panel from one PrizeData: SetData writes the four labels and marks it loaded, then
 * ShowPrizeGraphic shows an LWF animation or a static sprite. SetData must run first, since
 * IsMovieClip and ShowPrizeGraphic read the stored data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CauldronAwardDisplayController : UIController
{
	public TextMeshProUGUI TitleLabel;
	public TextMeshProUGUI TypeLabel;
	public TextMeshProUGUI QuantityLabel;
	public TextMeshProUGUI AwardNameLabel;

	public LWFLoader LWFContainer;
	public Image ItemImage;

	CauldronAward.PrizeData data_;

	bool isLoaded_;
	public bool IsLoaded
	{
		get { return isLoaded_; }
	}

	public bool IsMovieClip
	{
		get { return !string.IsNullOrEmpty(data_.LWFPath); }
	}

	public void SetData(CauldronAward.PrizeData prizeData)
	{

		data_ = prizeData;

		TitleLabel.SetText(data_.TitleLabel);
		TypeLabel.SetText(data_.TypeLabel);
		AwardNameLabel.SetText(data_.NameLabel);
		QuantityLabel.SetText(data_.QuantityLabel);
        // The quantity label shows only for more than one item, e.g. QuantityNum 3 shows it and 1
        // hides it.
        QuantityLabel.gameObject.SetActive(data_.QuantityNum > 1);

		isLoaded_ = true;
	}

	public void ShowPrizeGraphic()
	{
		// An LWF path takes priority, and Image is ignored even when it is also set; with neither
		// set, nothing changes.
		if (!string.IsNullOrEmpty(data_.LWFPath))
		{
			ItemImage.gameObject.SetActive(false );
			LWFContainer.gameObject.SetActive(true);
			LWFContainer.Load(data_.LWFPath, LWFObject.RendererType.UIVertexRenderer, true, false, true);
			LWFContainer.LWF.FitToTransform = LWFContainer.GetComponent<RectTransform>();
			LWFContainer.LWF.FitToTransformBehavior = SalemLWF.FitBehavior.Fit;
			return;
		}

		if (!string.IsNullOrEmpty(data_.Image))
		{
			ItemImage.type = Image.Type.Filled;
			ItemImage.preserveAspect = true;

			LWFContainer.gameObject.SetActive(false);
			ItemImage.gameObject.SetActive(true);

			// The sprite arrives asynchronously, so ItemImage keeps its previous sprite until the
			// callback runs.
			CreateSprite(data_.Image).Then(
				(Sprite sprite) =>
				{
					Debug.Log( "Award sprite loaded" );
					ItemImage.sprite = sprite;
				}
			);
		}
	}
}
