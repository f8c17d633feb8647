/*
 * Two bytes, position then reason, precede the description: (2, 1, "x") sends 3, 2, then x.
 */
namespace Client.Game
{
    // [SendReport][position+1][reason+1] description [00]
    public class SendReportMessage : BaseMessage
    {
        public SendReportMessage(int position, int reason, string description)
            : base(MessageType.SendReport, Bytes(position, reason), description)
        {
        }
    }
}
