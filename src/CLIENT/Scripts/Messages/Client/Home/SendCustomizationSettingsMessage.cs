namespace Client.Home
{
    // [SendCustomizationSettings] character 1E house 1E background 1E pet 1E lobbyIcon 1E deathAnimation
    //   1E scroll1 1E scroll2 1E scroll3 1E inGameName [00]
    // (1E = BaseMessage.FieldSeparator; ids as decimal text, in the order of Server.SelectionSettingsMessage)
    public class SendCustomizationSettingsMessage : BaseMessage
    {
        public SendCustomizationSettingsMessage(UserSelections s)
            : base(MessageType.SendCustomizationSettings, s.character.ToString(), s.house.ToString(), s.background.ToString(),
                s.pet.ToString(), s.lobbyIcon.ToString(), s.deathAnimation.ToString(),
                s.scrolls[0].ToString(), s.scrolls[1].ToString(), s.scrolls[2].ToString(), s.inGameName)
        {
        }
    }
}
