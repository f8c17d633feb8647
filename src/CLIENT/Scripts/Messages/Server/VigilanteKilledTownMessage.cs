/*
 * Carries no payload; only the message type is meaningful.
 */
namespace Server
{
    // [type]
    public class VigilanteKilledTownMessage : BaseMessage
    {
        public VigilanteKilledTownMessage(byte[] data) : base(data)
        {
        }
    }
}
