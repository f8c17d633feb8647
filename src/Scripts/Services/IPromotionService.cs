using System;
using System.Xml;

public abstract class IPromotionService : ILoaded<XmlDocument>
{
    /// A promotion the server offers: which one, its discount, how long it lasts and the product it sells.
    public class PromotionDetails
    {
        public int PromotionId;
        public float Discount;
        public int DurationSeconds;
        public string ProductId;
    }

    /// Where a promotion's popup is described (an XMLData file).
    public class PromotionInfo
    {
        public string file;
    }

    public event Action<PromotionDetails> OnPromotionReceived = delegate { };

    public abstract PromotionDetails CurrentPromotion { get; }

    public abstract void Load(XmlDocument xmlDoc);
    public abstract void ClearCurrentPromotion();
    public abstract PromotionInfo GetPromotionInfo(int id);

    protected void RaiseOnPromotionReceived(PromotionDetails details)
    {
        OnPromotionReceived(details);
    }
}
