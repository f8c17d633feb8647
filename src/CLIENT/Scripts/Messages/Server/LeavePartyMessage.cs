// [type]
namespace Server
{
    /// <summary>
    /// Adds no fields; the whole array goes to the BaseMessage constructor.
    /// </summary>
    public class LeavePartyMessage : BaseMessage
    {
        public LeavePartyMessage(byte[] data) : base(data) { }
    }
}
