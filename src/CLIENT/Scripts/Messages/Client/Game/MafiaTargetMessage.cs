/*
 * Sends position, then lastServerRequest, each plus one: (5, 0) goes as bytes 6, 1.
 */
namespace Client.Game
{
    // [MafiaTarget][position+1][lastServerRequest+1][00]
    public class MafiaTargetMessage : BaseMessage
    {
        public MafiaTargetMessage(int position, int lastServerRequest)
            : base(MessageType.MafiaTarget, Bytes(position, lastServerRequest))
        {
        }
    }
}
