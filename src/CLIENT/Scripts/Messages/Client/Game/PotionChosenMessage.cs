/*
 * Sends the potion type's numeric value plus one; a value of 2 goes as 3.
 */
namespace Client.Game
{
    // [PotionChosen][potionType+1][00]
    public class PotionChosenMessage : BaseMessage
    {
        public PotionChosenMessage(PotionMasterPotionType potionType)
            : base(MessageType.PotionChosen, Bytes((int)potionType))
        {
        }
    }
}
