/*
 * The response goes as one byte plus one, and the party id as decimal text, e.g. "305".
 */
namespace Client.Home
{
    // [PartyResponse][response+1] partyId [00]
    public class PartyResponseMessage : BaseMessage
    {
        public PartyResponseMessage(PartyResponse response, int partyId)
            : base(MessageType.PartyResponse, Bytes((int)response), partyId.ToString())
        {
        }
    }
}
