/*
 * Sends one choice as a single byte, shifted up by one.
 */
namespace Client.Game
{
    // [HypnotistChoice][choice+1][00]
    public class HypnotistChoiceMessage : BaseMessage
    {
        public HypnotistChoiceMessage(int choice) : base(MessageType.HypnotistChoice, Bytes(choice))
        {
        }
    }
}
