/*
 * A server message with no payload beyond its type byte.
 */
namespace Server
{
    // [type]
    public class UserDiedMessage : BaseMessage
    {
        public UserDiedMessage(byte[] data) : base(data)
        {
        }
    }
}
