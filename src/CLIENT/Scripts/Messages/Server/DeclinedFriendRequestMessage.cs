// [type]
namespace Server
{
    public class DeclinedFriendRequestMessage : BaseMessage
    {
        /// <summary>
        /// Nothing is parsed; the type byte alone identifies this message.
        /// </summary>
        public DeclinedFriendRequestMessage(byte[] data) : base(data) { }
    }
}
