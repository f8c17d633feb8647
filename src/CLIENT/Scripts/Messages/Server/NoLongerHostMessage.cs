// [type]
namespace Server
{
    /// <summary>
    /// Only the type byte matters; the constructor just forwards the array.
    /// </summary>
    public class NoLongerHostMessage : BaseMessage
    {
        public NoLongerHostMessage(byte[] data) : base(data) { }
    }
}
