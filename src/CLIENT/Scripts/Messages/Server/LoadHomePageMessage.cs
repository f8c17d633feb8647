// [type]
namespace Server
{
    /// <summary>
    /// No payload: the constructor only passes the array on to BaseMessage.
    /// </summary>
    public class LoadHomePageMessage : BaseMessage
    {
        public LoadHomePageMessage(byte[] data) : base(data) { }
    }
}
