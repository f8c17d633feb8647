/*
 * Signal only: no bytes beyond the type are read here.
 */
namespace Server
{
    // [type]
    public class MafiosoPromotedMessage : BaseMessage
    {
        public MafiosoPromotedMessage(byte[] data) : base(data)
        {
        }
    }
}
