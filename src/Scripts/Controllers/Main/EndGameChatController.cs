/*
 * Connects the post-game chat to the game and chat services. After services are ready, it
 * subscribes to incoming chat, party-member status and leave events, and turns them into styled
 * chat lines. It resolves senders by their position in the end-game party list. Typed input is
 * trimmed and forwarded to the chat service, and a local "joined" line is added for the current
 * user.
 */
using UnityEngine;

public class EndGameChatController : UIController
{
    /// <summary>
    /// Stays null until Start finishes waiting, so every handler checks it before looking up
    /// players.
    /// </summary>
    private EndGameData endGameData_;
    public ChatController chatController;
    
    private System.Collections.IEnumerator Start()
    {
        Debug.Log("Starting EndGameChatListener.");
        yield return new WaitForServiceInitialization();

        endGameData_ = GlobalServiceLocator.GameService.ActiveEndGameData;

        // Register for events.
        GlobalServiceLocator.GameService.OnAfterGameScreenChat += HandleOnChatMessage;
        GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged += HandleOnEndGamePartyMemberUpdated;
        GlobalServiceLocator.GameService.OnUserDisconnected += HandleServerOnUserLeft;
        GlobalServiceLocator.GameService.OnUserLeftGame += HandleServerOnUserLeft;
        GlobalServiceLocator.ChatService.OnDoNotSpam += HandleOnDoNotSpam;
        chatController.OnChatInput += HandleOnChatInput;

        // Fake join message
        var username = GlobalServiceLocator.UserService.UserInfo.Username;
        // This line is only added locally; it announces the user's own join by wrapping their name
        // in bold in the "%x%" template.
        chatController.AddMessage(l10n("GUI_END_GAME_HAS_JOINED").Replace("%x%", string.Format("<b>{0}</b>", username)), EndGameChatStyle.System);
    }

    protected void HandleOnChatMessage(int position, string message)
    {
        // Messages that are empty after trimming are dropped, as are messages from a position with
        // no party member.
        if (!string.IsNullOrEmpty(message.Trim()) && endGameData_ != null && endGameData_.PartyMemberList != null)
        {
            EndGamePartyMemberInfo matchedPlayer = endGameData_.PartyMemberList.Find(p => p.Position == position);
            if (matchedPlayer != null)
            {
                // Chat lines use the member's original name, while join and leave notices use the
                // account name.
                var playerName = matchedPlayer.OriginalName;
                chatController.AddUserMessage(playerName, message.Trim(), EndGameChatStyle.User);
                PlaySound("Sound/Common/ChatboxSound");
            }
        }
    }

    /// <summary>
    /// Only the Joined status gives a "joined" line. Every other status is reported as "left".
    /// </summary>
    protected void HandleOnEndGamePartyMemberUpdated(int position, EndGamePartyMemberStatus status)
    {
        if (endGameData_ != null && endGameData_.PartyMemberList != null)
        {
            EndGamePartyMemberInfo matchedPlayer = endGameData_.PartyMemberList.Find(p => p.Position == position);
            if (matchedPlayer != null)
            {
                if (status == EndGamePartyMemberStatus.Joined)
                {
                    chatController.AddMessage(l10n("GUI_END_GAME_HAS_JOINED").Replace("%x%", string.Format("<b>{0}</b>", matchedPlayer.AccountName)), EndGameChatStyle.System);
                }
                else
                {
                    chatController.AddMessage(l10n("GUI_END_GAME_HAS_LEFT").Replace("%x%", string.Format("<b>{0}</b>", matchedPlayer.AccountName)), EndGameChatStyle.System);
                }
            }
        }
    }

    /// <summary>
    /// Serves both the disconnect and left-game events, so either one produces the same "has left"
    /// line for the matching party position.
    /// </summary>
    protected void HandleServerOnUserLeft(Player player)
    {
        if (player != null && endGameData_ != null && endGameData_.PartyMemberList != null)
        {
            EndGamePartyMemberInfo matchedPlayer = endGameData_.PartyMemberList.Find(p => p.Position == player.Position);
            if (matchedPlayer != null)
            {
                var l10nLabel = "GUI_XHAS_LEFT_THE_GAME";
                string message = l10n(l10nLabel).Replace("%name%", string.Format("<b>{0}</b>", matchedPlayer.AccountName));
                chatController.AddMessage(message, EndGameChatStyle.System);
            }
        }
    }

    protected void HandleOnDoNotSpam(int spamType)
    {
        // The key is built from the spam type number. For example, type 2 looks up
        // "GUI_DO_NOT_SPAM_2", and its style comes from the same key.
        var l10nLabel = "GUI_DO_NOT_SPAM_" + spamType;
        string message = l10n(l10nLabel);
        chatController.AddMessage(message, l10nStyle(l10nLabel));
    }

    private void HandleOnChatInput(string text)
    {
        // Input that is empty or only whitespace is not sent; otherwise the trimmed text goes to
        // the chat service.
        if (!string.IsNullOrEmpty(text.Trim()))
        {
            GlobalServiceLocator.ChatService.SendMessage(text.Trim());
        }
    }

    /// <summary>
    /// Unhooks the service events only when the game service still exists.
    /// </summary>
    private void OnDestroy()
    {
        if (GlobalServiceLocator.GameService != null)
        {
            GlobalServiceLocator.GameService.OnAfterGameScreenChat -= HandleOnChatMessage;
            GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged -= HandleOnEndGamePartyMemberUpdated;
            GlobalServiceLocator.GameService.OnUserDisconnected -= HandleServerOnUserLeft;
            GlobalServiceLocator.GameService.OnUserLeftGame -= HandleServerOnUserLeft;
            GlobalServiceLocator.ChatService.OnDoNotSpam -= HandleOnDoNotSpam;
        }
    }
}
