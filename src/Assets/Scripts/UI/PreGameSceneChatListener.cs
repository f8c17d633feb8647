/*
 * Relays pre-game events into the chat box and sends the local player's typed chat to the chat
 * service. Start waits for service initialization before subscribing, so no handler runs until the
 * services exist; OnDestroy removes the same subscriptions while the game service is present.
 * userHasChosenName_ links the name-chosen event to chat input: until it is set, chat typed during
 * name picking is refused with a hint. Message text comes from localization keys built from each
 * event's numbers, styled by the same key.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreGameSceneChatListener : UIController
{
    public ChatController chatBox;

    /// <summary>
    /// Copied from the game service in Start, after initialization.
    /// </summary>
    private GameState ActiveGameState;
    private bool userHasChosenName_;

    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        Debug.Log("Initializing PreGameSceneChatListener listeners.");

        //Setup Listeners
        GlobalServiceLocator.GameService.OnUserLeftGame += HandleOnUserLeftGame;
        GlobalServiceLocator.ChatService.OnMessageReceived += HandleOnChatMessage;
        GlobalServiceLocator.ChatService.OnDoNotSpam += HandleOnDoNotSpam;
        GlobalServiceLocator.GameService.OnStringTableMessage += HandleOnStringTableMessage;
        GlobalServiceLocator.GameService.OnUserChosenName += HandleOnUserChosenName;
        GlobalServiceLocator.GameService.OnInvalidName += HandleOnInvalidName;
        GlobalServiceLocator.GameService.OnIdentify += HandleOnIdentify;
        GlobalServiceLocator.ChatService.OnInvalidChatCommand += HandleOnInvalidChatCommand;

        //Setup Variables
        ActiveGameState = GlobalServiceLocator.GameService.ActiveGameState;
        userHasChosenName_ = false;

        //Listen to Chat Input
        chatBox.OnChatInput += HandleOnChatInput;
    }

    protected void HandleOnUserLeftGame(Player player)
    {
        //Outputs message that a user has left the game
        string id = string.Empty;
        string message = string.Empty;
        // A null or empty name falls back to the generic message; otherwise %name% becomes the
        // bold name.
        if (string.IsNullOrEmpty(player.Name))
        {
            id = "GUI_SOMEONE_HAS_LEFT_THE_GAME";
            message = l10n(id);
        }
        else
        {
            id = "GUI_XHAS_LEFT_THE_GAME";
            message = l10n(id).Replace("%name%",
                string.Format("<b>{0}</b>", player.Name));
        }
        chatBox.AddMessage(message, l10nStyle(id));
    }

    protected void HandleOnChatMessage(int position, string text, int source)
    {
        // Blank messages and messages from ignored players are dropped; position indexes Players
        // directly.
        if (!string.IsNullOrEmpty(text.Trim()) && !ActiveGameState.Players[position].Ignored)
        {
            // When position equals source the player's name is shown; otherwise a label from
            // CHAT_SOURCE_ plus the source, e.g. CHAT_SOURCE_4.
            string user = (position == source) ? ActiveGameState.Players[position].Name : l10n("CHAT_SOURCE_" + source);
            string style = "";

            chatBox.AddUserMessage(user, text.Trim(), style);
            PlaySound("Sound/Common/ChatboxSound");
        }
    }

    protected void HandleOnDoNotSpam(int spamType)
    {
        // The spam type picks the key, e.g. 1 gives GUI_DO_NOT_SPAM_1.
        string id = "GUI_DO_NOT_SPAM_" + spamType;
        string message = l10n(id);
        chatBox.AddMessage(message, l10nStyle(id));
    }

    protected void HandleOnStringTableMessage(int id)
    {
        string stringTableId = "";
        // Coven games use a GAME_COVEN key when it exists, else GAME_; id 12 gives GAME_COVEN12 or
        // GAME_12.
        if (ActiveGameState.GameMode.PermissionLevel == PermissionLevel.Coven && GlobalServiceLocator.LocalizationService.StringExists("GAME_COVEN" + id))
        {
            stringTableId = "GAME_COVEN" + id;
        }
        else
        {
            stringTableId = "GAME_" + id;
        }
        var message = l10n(stringTableId);
        chatBox.AddMessage(message, l10nStyle(stringTableId));
    }

    protected void HandleOnUserChosenName(int position, string name, int stringTableId)
    {
        // Unlocks chat input during name picking; see HandleOnChatInput.
        userHasChosenName_ = true;
        //Game doesn't always have Local Player at this point so need to send back the name instead.
        var id = "GAME_" + stringTableId;
        var message = string.Format("<b>{0}</b> ", name) + l10n(id);
        chatBox.AddMessage(message, l10nStyle(id));
    }

    private void HandleOnInvalidName(int reason)
    {
        var id = "GUI_INVALID_NAME_MESSAGE" + reason;
        var message = l10n(id);
        chatBox.AddMessage(message, l10nStyle(id));
    }

    private void HandleOnIdentify(string message)
    {
        chatBox.AddMessage(message, "system");
    }

    /// <summary>
    /// The command text is not shown; any invalid command prints the same five help lines in this
    /// order.
    /// </summary>
    private void HandleOnInvalidChatCommand(string command)
    {
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_HELP"), l10nStyle("GUI_GAME_CHAT_HELP"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_CMD"), l10nStyle("GUI_GAME_CHAT_CMD"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_WHISPER"), l10nStyle("GUI_GAME_CHAT_WHISPER"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_IGNORE"), l10nStyle("GUI_GAME_CHAT_IGNORE"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_UNIGNORE"), l10nStyle("GUI_GAME_CHAT_UNIGNORE"));
    }

    private void HandleOnChatInput(string text)
    {
        // if the user sends a message while in the lobby before naming themselves. Tell them they can't do that.
        if (!string.IsNullOrEmpty(text.Trim()) && ActiveGameState.CurrentPhase == GameState.Phase.PickNames &&!userHasChosenName_)
        {
            PlaySound("Sound/Common/Error");

            string message = "GUI_CHAT_CHOOSE_NAME";
            chatBox.AddMessage(l10n(message), l10nStyle(message));
        }
        else
        {
            GlobalServiceLocator.ChatService.SendMessage(text.Trim());
        }
    }

    void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this also runs correctly if the
        // object is destroyed before Start finished subscribing.
        if (GlobalServiceLocator.GameService != null)
        {
            GlobalServiceLocator.GameService.OnUserLeftGame -= HandleOnUserLeftGame;
            GlobalServiceLocator.ChatService.OnMessageReceived -= HandleOnChatMessage;
            GlobalServiceLocator.ChatService.OnDoNotSpam -= HandleOnDoNotSpam;
            GlobalServiceLocator.GameService.OnStringTableMessage -= HandleOnStringTableMessage;
            GlobalServiceLocator.GameService.OnUserChosenName -= HandleOnUserChosenName;
            GlobalServiceLocator.GameService.OnInvalidName -= HandleOnInvalidName;
            GlobalServiceLocator.GameService.OnIdentify -= HandleOnIdentify;
            GlobalServiceLocator.ChatService.OnInvalidChatCommand -= HandleOnInvalidChatCommand;

            Debug.Log("PreGameSceneChatListener listeners destroyed.");
        }
    }
}
