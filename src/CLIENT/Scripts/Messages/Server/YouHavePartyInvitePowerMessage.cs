// [type]
namespace Server
{
    /// <summary>
    /// Carries nothing beyond its type byte.
    /// </summary>
    public class YouHavePartyInvitePowerMessage : BaseMessage
    {
        public YouHavePartyInvitePowerMessage(byte[] data) : base(data) { }
    }
}
