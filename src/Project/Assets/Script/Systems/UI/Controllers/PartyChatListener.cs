/*
 * Shows party activity in the attached ChatController and sends the local user's typed chat to the
 * party. Start waits for service initialization, then hooks the chat input and subscribes handlers
 * to nine friend-service events. It then raises OnPartyChatInitialized and, if the user already
 * hosts, prints the host notice. OnDestroy unsubscribes those handlers. Each handler filters its
 * event and writes a localized line through a helper that picks a PartyChatStyle, and error lines
 * also play a sound.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Guarantees that a ChatController is present for Start to fetch with GetComponent.
/// </summary>
[RequireComponent(typeof(ChatController))]
public class PartyChatListener : UIController
{
    /// <summary>
    /// Initialized to an empty handler so that raising it with no subscribers does not throw.
    /// </summary>
    public event Action OnPartyChatInitialized = () => { };

    private ChatController chatController;

    protected void RaiseOnPartyChatInitialized()
    {
        OnPartyChatInitialized();
    }

    /// <summary>
    /// Start is a coroutine, so chatController stays null until the wait finishes, and no handlers
    /// are attached before then.
    /// </summary>
    IEnumerator Start()
    {
        Debug.Log("Starting PartyChatListener.");

        // Nothing is wired until services are ready. The handlers use chatController, so it is
        // fetched before any subscription.
        yield return new WaitForServiceInitialization();

        chatController = GetComponent<ChatController>();
        chatController.OnChatInput += HandleOnChatInput;

        AddListeners();
        RaiseOnPartyChatInitialized();

        if (GlobalServiceLocator.FriendService.IAmPartyHost)
        {
            PrintServerMessage(l10n("GUI_YOU_ARE_NOW_THE_HOST"));
        }
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    private void AddListeners()
    {
        // Nine friend-service events are subscribed here, and the same nine are removed in
        // RemoveListeners. A new event must be added to both places.
        GlobalServiceLocator.FriendService.OnPartyChatMessage += HandleOnChatMessage;
        GlobalServiceLocator.FriendService.OnPartyStatusChanged += HandleOnUpdatePartyStatus;
        GlobalServiceLocator.FriendService.OnHostSetPartyConfigs += HandleOnHostSetPartyConfigs;
        GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated += HandleOnPartyMemberInviteUpdated;
        GlobalServiceLocator.FriendService.OnPartyMemberKicked += HandleOnPartyMemberKicked;
        GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost += HandleOnUpdateYouArePartyHost;
        GlobalServiceLocator.FriendService.OnPartyMemberHasInvitePower += HandleOnPartyMemberHasInvitePower;
        GlobalServiceLocator.FriendService.OnNewPartyHost += HandleOnNewPartyHost;
        GlobalServiceLocator.FriendService.OnAddPartyMember += HandleOnAddPartyMember;

        Debug.Log("PartyChatListener listeners added.");
    }

    private void RemoveListeners()
    {
        // Skips unsubscribing when the friend service is already null, but still writes the log
        // line.
        if (GlobalServiceLocator.FriendService != null)
        {
            GlobalServiceLocator.FriendService.OnPartyChatMessage -= HandleOnChatMessage;
            GlobalServiceLocator.FriendService.OnPartyStatusChanged -= HandleOnUpdatePartyStatus;
            GlobalServiceLocator.FriendService.OnHostSetPartyConfigs -= HandleOnHostSetPartyConfigs;
            GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated -= HandleOnPartyMemberInviteUpdated;
            GlobalServiceLocator.FriendService.OnPartyMemberKicked -= HandleOnPartyMemberKicked;
            GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost -= HandleOnUpdateYouArePartyHost;
            GlobalServiceLocator.FriendService.OnPartyMemberHasInvitePower -= HandleOnPartyMemberHasInvitePower;
            GlobalServiceLocator.FriendService.OnNewPartyHost -= HandleOnNewPartyHost;
            GlobalServiceLocator.FriendService.OnAddPartyMember -= HandleOnAddPartyMember;
        }

        Debug.Log("PartyChatListener listeners removed.");
    }

    protected void HandleOnUpdatePartyStatus(bool inParty)
    {
        Debug.Log("Entered PartyChatListener.HandleUpdatePartyStatus");

        // Only leaving a party clears the chat; joining one leaves the existing lines in place.
        if (!inParty)
        {
            Debug.Log("Clearing old party chats.");
            chatController.Clear();
        }
    }

    protected void HandleOnChatMessage(PartyChatMessageData messageData)
    {
        // Only print messages that have text
        if (!string.IsNullOrEmpty(messageData.Message.Trim())) {
            // The trimmed text is what gets shown, so surrounding whitespace is dropped and
            // whitespace-only messages never appear.
            chatController.AddUserMessage(messageData.From, messageData.Message.Trim(), PartyChatStyle.UserChat);
        }
    }

    protected void HandleOnHostSetPartyConfigs(int brand, int gameMode, int result)
    {
        // Result 1 prints four brand-switch failure lines, each through PrintErrorMessage, so the
        // error sound plays four times. Result 2 prints one line: the failure text, then the mode,
        // brand and result, e.g. "... 3 Brand: 1 Result: 2". Any other result prints nothing.
        if (result == 1) {
            PrintErrorMessage(l10n("GUI_PARTY_SWITCH_BRAND_FAIL"));
            PrintErrorMessage(l10n("GUI_PARTY_SWITCH_BRAND_FAIL2"));
            PrintErrorMessage(l10n("GUI_PARTY_SWITCH_BRAND_FAIL3"));
            PrintErrorMessage(l10n("GUI_PARTY_SWITCH_BRAND_FAIL4"));
        } else if (result == 2) {
            PrintErrorMessage(string.Format("{0} {1} Brand: {2} Result: {3}", l10n("GUI_PARTY_GAME_MODE_FAIL"), gameMode, brand, result));
        }
    }

    protected void HandleOnPartyMemberInviteUpdated(PartyMemberInvite partyMemberInvite)
    {
        Debug.LogFormat("Entered PartyChatListener.HandleOnPartyMemberInviteUpdated. Member: <b>{0}</b> | Status: <b>{1}</b>", partyMemberInvite.Username, partyMemberInvite.Status);

        // Only NoCoven, Locale, Accepted and Left print a line. Failed, Loading and Canceled are
        // explicit no-ops, and any other status, such as Denied, Pending or Kicked, also prints
        // nothing.
        switch (partyMemberInvite.Status)
        {
            case PartyMemberInviteStatus.NoCoven:
                PlaySound("Sound/Common/Error");

                string noCovenMessage = string.Format("<b>{0}</b>{1}", partyMemberInvite.Username, l10n("GUI_USER_DOES_NOT_OWN_COVEN"));
                PrintErrorMessage(noCovenMessage);
                break;
            case PartyMemberInviteStatus.Locale:
                string localeMessage = string.Format("<b>{0}</b>{1}", partyMemberInvite.Username, l10n("GUI_USER_LOCALE_DIFFERS"));
                PrintErrorMessage(localeMessage);
                break;
            case PartyMemberInviteStatus.Accepted:
                string acceptMessage = string.Format("<b>{0}</b>{1}", partyMemberInvite.Username, l10n("GUI_JOINED_THE_PARTY"));
                PrintServerMessage(acceptMessage);
                break;
            case PartyMemberInviteStatus.Left:
                // Left uses the red error style but, unlike PrintErrorMessage, plays no sound.
                string failMessage = string.Format("<b>{0}</b>{1}", partyMemberInvite.Username, l10n("GUI_LEFT_THE_PARTY"));
                PrintRedMessage(failMessage);
                break;
            case PartyMemberInviteStatus.Failed:
            case PartyMemberInviteStatus.Loading:
            case PartyMemberInviteStatus.Canceled:
                break;
        }
    }

    private void HandleOnAddPartyMember(PartyMember member)
    {
        // Shows nothing at the moment.
    }

    protected void HandleOnUpdateYouArePartyHost(bool IAmPartyHost)
    {
        // Losing host status prints nothing.
        if (IAmPartyHost)
        {
            string hostMessage = l10n("GUI_YOU_ARE_NOW_THE_HOST");
            PrintServerMessage(hostMessage);
        }
    }

    protected void HandleOnPartyMemberKicked(PartyMember partyMember)
    {
        // Null members are ignored, here and in the two handlers below.
        if (partyMember != null)
        {
            string kickedMessage = string.Format("<b>{0}</b>{1}", partyMember.Username, l10n("GUI_KICKED_FROM_PARTY"));
            PrintServerMessage(kickedMessage);
        }
    }

    protected void HandleOnPartyMemberHasInvitePower(PartyMember partyMember)
    {
        if (partyMember != null && partyMember.HasInvitePowers)
        {
            string updateMessage = string.Format("<b>{0}</b>{1}", partyMember.Username, l10n("GUI_HAS_INVITE_POWER"));
            PrintServerMessage(updateMessage);
        }
    }

    protected void HandleOnNewPartyHost(PartyMember partyMember)
    {
        // The case-insensitive username comparison skips the local user, whose promotion is
        // announced by HandleOnUpdateYouArePartyHost instead.
        if (partyMember != null && partyMember.IsHost && partyMember.Username.ToLower() != GlobalServiceLocator.UserService.UserInfo.Username.ToLower())
        {
            string hostMessage = string.Format("<b>{0}</b>{1}", partyMember.Username, l10n("GUI_IS_NOW_THE_HOST"));
            PrintServerMessage(hostMessage);
        }
    }

    protected void PrintPartyHelpCommands()
    {
        // Prints a bold heading followed by three instruction lines, all in the system style.
        PrintSystemMessage(string.Format("<b>{0}</b>", l10n("GUI_LOBBY_HELP")));
        PrintSystemMessage(l10n("GUI_LOBBY_COMMAND_INSTRUCTION1"));
        PrintSystemMessage(l10n("GUI_LOBBY_COMMAND_INSTRUCTION3"));
        PrintSystemMessage(l10n("GUI_LOBBY_COMMAND_INSTRUCTION4"));
    }

    private void PrintServerMessage(string serverMessage)
    {
        // Each print helper passes one PartyChatStyle name to ChatController.AddMessage; only the
        // error helper also plays a sound.
        chatController.AddMessage(serverMessage, PartyChatStyle.ServerMessage);
    }

    private void PrintSystemMessage(string systemMessage)
    {
        chatController.AddMessage(systemMessage, PartyChatStyle.SystemMessage);
    }

    private void PrintErrorMessage(string errorMessage) {
        PlaySound("Sound/Common/Error");
        PrintRedMessage(errorMessage);
    }

    private void PrintRedMessage(string msg) {
        chatController.AddMessage(msg, PartyChatStyle.ErrorMessage);
    }

    public void HandleOnChatInput(string text) {
        // If there's actual text to send, do so
        if (!string.IsNullOrEmpty(text.Trim())) {
            // The emptiness check uses the trimmed text, but the untrimmed text is what gets sent.
            GlobalServiceLocator.ChatService.SendPartyMessage(text);
        }
    }
}

public class PartyChatStyle
{
    /// <summary>
    /// These strings are the style names handed to ChatController with each message.
    /// </summary>
    public const string UserChat = "user";
    public const string ModeratorMessage = "moderator";
    public const string ServerMessage = "server";
    public const string SystemMessage = "system";
    public const string ErrorMessage = "error";
}
