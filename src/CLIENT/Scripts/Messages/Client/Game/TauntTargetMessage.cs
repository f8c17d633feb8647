/*
 * Three bytes, each plus one, and no text: (4, 0, 7) goes as 5, 1, 8.
 */
namespace Client.Game
{
    // [TauntTarget][position+1][subTarget+1][tauntId+1][00]
    public class TauntTargetMessage : BaseMessage
    {
        public TauntTargetMessage(int position, int subTarget, int tauntId)
            : base(MessageType.TauntTarget, Bytes(position, subTarget, tauntId))
        {
        }
    }
}
