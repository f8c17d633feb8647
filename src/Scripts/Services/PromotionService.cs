/*
 * Keeps a table of promotion ids to popup files from the XML, and separately the last promotion
 * the server presented. The network callback registered in the constructor replaces that promotion
 * and raises OnPromotionReceived; ClearCurrentPromotion drops it until the next message.
 */
using System.Collections.Generic;
using System.Xml;
using Server;

/// Reads Promotions/Promotions.xml (Promotion[@id][@file]) and keeps the promotion the server last presented.
public class PromotionService : IPromotionService
{
    private Dictionary<int, PromotionInfo> promotions_ = new Dictionary<int, PromotionInfo>();
    private PromotionDetails currentPromotion_;

    public PromotionService(INetworkService networkService)
    {
        networkService.RegisterCallback(MessageType.PresentPromotion, OnServerPresentPromotion);
    }

    public override PromotionDetails CurrentPromotion
    {
        get { return currentPromotion_; }
    }

    public override void Load(XmlDocument xmlDoc)
    {
        // Built aside and swapped in at the end, so a bad id, or a duplicate one that makes Add
        // throw, leaves the previous table in place.
        Dictionary<int, PromotionInfo> promotions = new Dictionary<int, PromotionInfo>();
        foreach (XmlElement node in xmlDoc.SelectNodes("/Promotions/Promotion"))
        {
            promotions.Add(int.Parse(node.GetAttribute("id")), new PromotionInfo { file = node.GetAttribute("file") });
        }
        promotions_ = promotions;
    }

    public override void ClearCurrentPromotion()
    {
        currentPromotion_ = null;
    }

    public override PromotionInfo GetPromotionInfo(int id)
    {
        PromotionInfo info;
        // Unknown ids give null rather than throwing.
        return promotions_.TryGetValue(id, out info) ? info : null;
    }

    private void OnServerPresentPromotion(BaseMessage msg)
    {
        // The callback is registered only for PresentPromotion, so the cast matches the message.
        PresentPromotionMessage message = (PresentPromotionMessage)msg;
        currentPromotion_ = new PromotionDetails
        {
            PromotionId = message.PromotionId,
            Discount = message.Discount,
            DurationSeconds = message.DurationSeconds,
            ProductId = message.ProductId
        };
        RaiseOnPromotionReceived(currentPromotion_);
    }
}
