// [type]
namespace Server
{
    public class HostClickedCatalogMessage : BaseMessage
    {
        /// <summary>
        /// Only the type byte is used; the message carries no fields.
        /// </summary>
        public HostClickedCatalogMessage(byte[] data) : base(data) { }
    }
}
