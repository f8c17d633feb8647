/*
 * The caller builds the comma-joined text, and this class sends it unchanged as one field.
 */
namespace Client.Home
{
    // [SendReferralCode] codeAndOverride ("code,0" or "code,1") [00]
    public class SendReferralCodeMessage : BaseMessage
    {
        public SendReferralCodeMessage(string codeAndOverride)
            : base(MessageType.SendReferralCode, codeAndOverride)
        {
        }
    }
}
