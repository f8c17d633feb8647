/*
 * Two bytes, brand then gameMode, each plus one: (0, 2) goes as 1, 3.
 */
namespace Client.Home
{
    // [HostSetPartyConfig][brand+1][gameMode+1][00]
    public class HostSetPartyConfig : BaseMessage
    {
        public HostSetPartyConfig(int brand, int gameMode)
            : base(MessageType.HostSetPartyConfig, Bytes(brand, gameMode))
        {
        }
    }
}
