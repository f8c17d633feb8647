/*
 * Holds one shop item as flat public fields: its prices in free currency, paid currency and USD,
 * each with a product id string, its pack, referral and promotion details, and the images, LWF
 * names and fit behaviors used to show and preview it.
 */
using System.Collections.Generic;

namespace Shop
{
    /// One item for sale: its prices and product ids, and what the shop shows for it.
    public class CommonItemData
    {
        public enum PromotionType
        {
            MOBILE_PRODUCT_PROMO = 1,
            STEAM_PRODUCT_PROMO = 2,
            STEAM_DLC_PROMO = 3,
            STEAM_DLC_PROMO_BUTTON = 4
        }

        public int id;
        public string Name;
        public int ManualSortId;
        public int FreeCurrency;
        public int PaidCurrency;
        public int PaidCurrencyValue;
        public string FreeProductId;
        public string PaidProductId;
        public float USD;
        public string USDProductId;
        public bool IsReferAFriend;
        public int ReferralsNeeded;
        public bool IsPack;
        public int PackId;
        public bool IsConsumable;
        public int PromotionalItemType;
        public bool AvailableOnSteam;
        public XmlAsset.AssetList XMLAssetList;
        public bool ApplyXmlSizeAndPositioning;
        public bool IsHorizontalLayout;
        /// <summary>
        /// Starts as an empty list rather than null, so images can be added without a check.
        /// </summary>
        public List<string> Images = new List<string>();
        public string PreviewLWFName;
        public string PreviewLWFAnimation;
        public string LWFName;
        public string LWFAnimation;
        /// <summary>
        /// Uses Shop.CategoryType's numbers, which match ProductItem.ItemType wherever both name
        /// the same kind.
        /// </summary>
        public CategoryType ItemCategoryType;
        public SalemLWF.FitBehavior FitBehavior;
        public SalemLWF.FitBehavior PreviewFitBehavior;
    }
}
