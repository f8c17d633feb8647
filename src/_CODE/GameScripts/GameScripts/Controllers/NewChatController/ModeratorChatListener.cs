/*
 * Turns moderator and system messages from the chat service into lines in the ChatController on
 * the same object, using ModeratorChatStyle. After services initialize, it caches that controller
 * and subscribes both handlers, and OnDestroy removes them. Moderator text is localized by message
 * id, then placeholders are filled from the message according to the id.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(ChatController))]
public class ModeratorChatListener : UIController
{
    public string ModeratorChatStyle;

    /// <summary>
    /// Stays null until Start resumes after service initialization. The handlers are subscribed
    /// only after it is set.
    /// </summary>
    ChatController chatController;

    IEnumerator Start()
    {
        // Wait until services are initialized before doing any other init steps.
        yield return new WaitForServiceInitialization();

        chatController = this.GetComponent<ChatController>();
        GlobalServiceLocator.ChatService.OnModeratorMessageReceived += HandleOnModeratorMessage;
        GlobalServiceLocator.ChatService.OnSystemMessageReceived += HandleOnSystemMessage;
    }

    protected void HandleOnModeratorMessage(ModeratorMessageInfo modMessage)
    {
        // For example, id 7 gives key "MOD_7", whose "{}" is then replaced with the username.
        String key = "MOD_" + modMessage.MessageId;
        String chatMessage = l10n(key);

        // Replace fills every occurrence of the placeholder. Localized text without it passes
        // through unchanged.
        switch(modMessage.MessageId)
        {
            // Display a username {}
            case 6:
            case 7:
                chatMessage = chatMessage.Replace("{}", modMessage.Username);
                break;
            // Display as a message {}
            case 5:
            case 8:
            case 9:
            case 36:
                chatMessage = chatMessage.Replace("{}", modMessage.Message);
                break;
            // Display stats {sUsername}  {nAccountID}  {nPaidCurrency}  {nELO}  {nSuspensions}  {nUserLevel}  {nSteamID}
            case 10:
                chatMessage = chatMessage.Replace("{sUsername}", modMessage.Username);
                chatMessage = chatMessage.Replace("{nAccountID}", modMessage.AccountId.ToString());
                // The paid-currency placeholder is filled from TownPoints.
                chatMessage = chatMessage.Replace("{nPaidCurrency}", modMessage.TownPoints.ToString());
                chatMessage = chatMessage.Replace("{nELO}", modMessage.ELO.ToString());
                chatMessage = chatMessage.Replace("{nSuspensions}", modMessage.Suspensions.ToString());
                chatMessage = chatMessage.Replace("{nUserLevel}", modMessage.UserLevel.ToString());
                chatMessage = chatMessage.Replace("{nSteamID}", modMessage.SteamId.ToString());
                break;
            // Display a dev bool
            case 13:
                bool isDev = modMessage.IsDeveloperModeOnly;
                // These words are fixed English, unlike case 24, which localizes its Success and
                // Failure keys.
                chatMessage = chatMessage.Replace("{}", isDev ? "Dev Only" : "Normal");
                break;
            // Display success/fail bool
            case 24:
                bool isSuccess = modMessage.IsSuccess;
                string successValue = isSuccess ? "Success" : "Failure";
                String msgAsLoc = l10n(successValue);
                chatMessage = chatMessage.Replace("{}", msgAsLoc);
                break;
            // Display enabled/disabled bool
            case 28:
            case 29:
            case 30:
                bool switchIsOn = modMessage.IsOn;
                // Convert.ToString on a bool yields "True" or "False".
                chatMessage = chatMessage.Replace("{}", Convert.ToString(switchIsOn));
                break;

            // Unhandled - Message body is already populated with message
            case 1:
            case 2:
            case 3:
            case 4:
            case 37:
            case 38:
            case 39:
            default:
                break;
        }

        chatController.AddMessage(chatMessage, ModeratorChatStyle);
    }

    public void HandleOnSystemMessage(string message)
    {
        // System text is shown as sent, under a localized sender label. Empty or null text is only
        // logged as a warning.
        if (!String.IsNullOrEmpty(message))
            chatController.AddUserMessage(l10n("GUI_SYSTEM_MESSAGE"), message, ModeratorChatStyle);
        else
            Debug.LogWarning("SystemMessage received in AddMessage was null.");
    }

    private void OnDestroy()
    {
        GlobalServiceLocator.ChatService.OnModeratorMessageReceived -= HandleOnModeratorMessage;
        GlobalServiceLocator.ChatService.OnSystemMessageReceived -= HandleOnSystemMessage;
    }
}
