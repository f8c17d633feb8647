/*
 * Sends the status enum's numeric value plus one as one byte.
 */
namespace Client.Global
{
    // [AFK][status+1][00]
    public class AFKMessage : BaseMessage
    {
        public AFKMessage(AFKStatus status) : base(MessageType.AFK, Bytes((int)status))
        {
        }
    }
}
