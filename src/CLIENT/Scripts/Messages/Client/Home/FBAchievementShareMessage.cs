/*
 * No payload; the type byte alone reports the share.
 */
namespace Client.Home
{
    // [FBAchievementShare][00]
    public class FBAchievementShareMessage : BaseMessage
    {
        public FBAchievementShareMessage() : base(MessageType.FBAchievementShare)
        {
        }
    }
}
