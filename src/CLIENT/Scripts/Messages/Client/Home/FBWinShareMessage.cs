/*
 * No payload; the type byte alone reports this share.
 */
namespace Client.Home
{
    // [FBWinShare][00]
    public class FBWinShareMessage : BaseMessage
    {
        public FBWinShareMessage() : base(MessageType.FBWinShare)
        {
        }
    }
}
