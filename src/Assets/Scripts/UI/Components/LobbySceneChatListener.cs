/*
 * Writes lobby and chat service events into the chat panel of the ChatController on the same
 * object. Start waits for service initialization, posts the game mode label, summary and repick
 * hint, starts a ten-second timer, then subscribes ten handlers, which OnDestroy removes again.
 * Each handler turns its event into a localized line, fills placeholders such as %name%, %x% and
 * %y%, and tags the line with a LobbyChatStyle value. The repick handler also sends a request back
 * to the lobby service, but only once the timer has set repickEnabled and the lobby does not
 * report fewer than seven players.
 */
#region
using System.Collections;
using UnityEngine;
#endregion

[RequireComponent(typeof(ChatController))]
public class LobbySceneChatListener : UIController {
    private ChatController chatController;
    /// <summary>
    /// Stays false until RepickTimer has run for REPICK_TIME_SECONDS; until then, repick votes only
    /// get a wait message.
    /// </summary>
    private bool repickEnabled;

    private const float REPICK_TIME_SECONDS = 10f;

    private IEnumerator Start() {
        // Everything below runs only after this yield instruction finishes, including the
        // ChatController lookup that every handler relies on.
        yield return new WaitForServiceInitialization();

        chatController = GetComponent<ChatController>();

        chatController.AddMessage(string.Format("<b>{0}</b>",
                GlobalServiceLocator.LobbyService.CurrentLobby.GameMode.Label),
            LobbyChatStyle.Info);
        chatController.AddMessage(string.Format("<b>{0}</b>",
                GlobalServiceLocator.LobbyService.CurrentLobby.GameMode.Summary),
            LobbyChatStyle.Info);
        chatController.AddMessage(l10n("GUI_LOBBY_REPICK"), LobbyChatStyle.Info);

        // The timer runs alongside the rest of Start, and any vote that arrives during its ten
        // seconds is refused.
        StartCoroutine(RepickTimer());

        // Handlers are attached after the intro lines, so those lines always come first in the
        // chat. Each += here has a matching -= in OnDestroy, so the services stop holding this
        // destroyed object.
        GlobalServiceLocator.LobbyService.OnUserJoinedLobby += HandleServerOnUserJoinedLobby;
        GlobalServiceLocator.ChatService.OnMessageReceived += HandleServerOnChatMessage;
        GlobalServiceLocator.LobbyService.OnHowManyPlayersAndGames += HandleServerOnHowManyPlayersAndGames;
        GlobalServiceLocator.ChatService.OnUserVotedRepick += HandleOnUserVotedRepick;
        GlobalServiceLocator.LobbyService.OnVotedRepickHost += HandleServerOnVotedRepickHost;
        GlobalServiceLocator.LobbyService.OnNoLongerHost += HandleOnNoLongerHost;
        GlobalServiceLocator.LobbyService.OnHostChanged += HandleServerOnHostChanged;
        GlobalServiceLocator.LobbyService.OnUserLeftLobby += HandleOnUserLeftLobby;
        GlobalServiceLocator.LobbyService.OnStartCancelled += HandleServerOnStartCancelled;
        GlobalServiceLocator.ChatService.OnDoNotSpam += HandleOnDoNotSpam;

        var currentLobby = GlobalServiceLocator.LobbyService.CurrentLobby;

        // Both counts are checked against null. Only when the lobby already has them does Start
        // post the counts line and a joined line for every user listed so far, so three users give
        // three joined lines.
        if (currentLobby.GameCount != null && currentLobby.PlayerCount != null) {
            HandleServerOnHowManyPlayersAndGames((int)currentLobby.PlayerCount, (int)currentLobby.GameCount);
            var users = currentLobby.Users;
            foreach (var user in users) {
                chatController.AddMessage(l10n("GUI_XUSER_JOINED_GAME").Replace("%name%",
                    string.Format("<b>{0}</b>", user.Username)), LobbyChatStyle.Info);
            }
        }
    }

    /// <summary>
    /// Refuses during the opening ten seconds and refuses when the lobby has too few players.
    /// Otherwise it requests a repick and confirms the vote with a feedback-styled line.
    /// </summary>
    protected void HandleOnUserVotedRepick() {
        if (!repickEnabled) {
            chatController.AddMessage(l10n("GUI_LOBBY10SECONDS_REPICK"), LobbyChatStyle.Info);
            return;
        }

        Lobby lobby = GlobalServiceLocator.LobbyService.CurrentLobby;
        // A null PlayerCount makes this comparison false, so an unknown count does not block the
        // request; 6 players stops here, while 7 goes on.
        if (lobby != null && (lobby.PlayerCount < 7)) {
            chatController.AddMessage(l10n("GUI_LOBBY_REPICK_MINIMUM_PLAYERS"),
                LobbyChatStyle.Info);
            return;
        }

        GlobalServiceLocator.LobbyService.RequestRepick();
        chatController.AddMessage(l10n("GUI_LOBBY_YOU_HAVE_VOTED_REPICK"),
            LobbyChatStyle.FeedbackMessage);
    }

    protected void HandleServerOnUserJoinedLobby(LobbyUser user, bool shouldShowJoinMessage) {
        if (shouldShowJoinMessage) {
            chatController.AddMessage(l10n("GUI_XUSER_JOINED_GAME").Replace("%name%",
                    string.Format("<b>{0}</b>", user.Username)),
                LobbyChatStyle.Info);
        }
    }

    protected void HandleServerOnChatMessage(int position, string text, int source) {
        // Check if user wasn't kicked.
        if (!string.IsNullOrEmpty(text.Trim())) {
            // A position that doesn't match a listed user drops the message silently; for example,
            // position 5 with 5 users is out of range and returns.
            if (GlobalServiceLocator.LobbyService.CurrentLobby == null
                || GlobalServiceLocator.LobbyService.CurrentLobby.Users == null
                || position >= GlobalServiceLocator.LobbyService.CurrentLobby.Users.Count
                || GlobalServiceLocator.LobbyService.CurrentLobby.Users[position] == null) {
                return;
            }

            chatController.AddUserMessage(GlobalServiceLocator.LobbyService.CurrentLobby.Users[position].Username,
                text, LobbyChatStyle.UserChat);
        }
    }

    /// <summary>
    /// Also called from Start with the lobby's cached counts, so the same line appears both on
    /// entry and on each server update.
    /// </summary>
    protected void HandleServerOnHowManyPlayersAndGames(int playerCount, int gameCount) {
        chatController.AddMessage(l10n("GUI_XUSERS_YGAMES").Replace("%x%", playerCount.ToString())
                .Replace("%y%", gameCount.ToString()),
            LobbyChatStyle.Info);
    }

    /// <summary>
    /// A count of 1 picks the singular string, and any other value, including 0, picks the second;
    /// %x% is then replaced by the count.
    /// </summary>
    protected void HandleServerOnVotedRepickHost(int votesNeeded) {
        var votesNeededStr = string.Empty;
        if (votesNeeded == 1) {
            votesNeededStr = l10n("GUI_REPICK_HOST_VOTES_NEEDED_1");
        } else {
            votesNeededStr = l10n("GUI_REPICK_HOST_VOTES_NEEDED_2");
        }

        chatController.AddMessage(
            votesNeededStr.Replace("%x%", votesNeeded.ToString()),
            LobbyChatStyle.Info);
    }

    protected void HandleOnNoLongerHost() {
        chatController.AddMessage(l10n("GUI_LOBBY_NO_LONGER_HOST"), LobbyChatStyle.Info);
    }

    /// <summary>
    /// Posts two lines: the repick notice, then the new host's name, which, unlike join and leave
    /// lines, isn't wrapped in bold tags.
    /// </summary>
    protected void HandleServerOnHostChanged(LobbyUser user) {
        chatController.AddMessage(l10n("GUI_LOBBY_HOST_REPICKED"), LobbyChatStyle.Info);
        chatController.AddMessage(l10n("GUI_LOBBY_NEW_HOST").Replace("%name%", user.Username),
            LobbyChatStyle.Info);
    }

    protected void HandleOnUserLeftLobby(LobbyUser user) {
        chatController.AddMessage(l10n("GUI_XHAS_LEFT_THE_GAME").Replace("%name%",
                string.Format("<b>{0}</b>", user.Username)),
            LobbyChatStyle.ErrorMessage);
    }

    // Start was cancelled because someone left the lobby.
    protected void HandleServerOnStartCancelled() {
        PlaySound("Sound/Common/Error");

        string startCancelled = string.Empty;
        var lobby = GlobalServiceLocator.LobbyService.CurrentLobby;
        // A missing lobby or list gives the long message. Otherwise, differing user and
        // custom-role counts (say 8 users and 9 roles) give the plain cancel message, and equal
        // counts give the roles message.
        if (lobby != null && lobby.Users != null && lobby.CustomRoles != null) {
            if (lobby.Users.Count != lobby.CustomRoles.Count) {
                startCancelled = l10n("GUI_START_COUNTDOWN_CANCELED");
            } else {
                startCancelled = l10n("GUI_START_COUNTDOWN_CANCELED_ROLES");
            }
        } else {
            startCancelled = l10n("GUI_START_COUNTDOWN_CANCELED_LONG");
        }

        chatController.AddMessage(startCancelled, LobbyChatStyle.ErrorMessage);
    }

    protected void HandleOnDoNotSpam(int spamType) {
        // The spam type is appended to form the key, so 2 gives GUI_DO_NOT_SPAM_2; the same key is
        // passed to l10nStyle to choose the line's style.
        var stringId = "GUI_DO_NOT_SPAM_" + spamType;
        var message = l10n(stringId);
        chatController.AddMessage(message, l10nStyle(stringId, ""));
    }

    /// <summary>
    /// Subtracts each frame's deltaTime from REPICK_TIME_SECONDS, yielding once per frame; at 60
    /// frames per second it ends after about 600 frames, then enables repick.
    /// </summary>
    private IEnumerator RepickTimer() {
        for (float timeRemaining = REPICK_TIME_SECONDS;
             timeRemaining > 0;
             timeRemaining -= Time.deltaTime) {
            yield return null;
        }

        repickEnabled = true;
    }

    /// <summary>
    /// Removes exactly the handlers Start added, in the same order, for both services.
    /// </summary>
    private void OnDestroy() {
        GlobalServiceLocator.LobbyService.OnUserJoinedLobby -= HandleServerOnUserJoinedLobby;
        GlobalServiceLocator.ChatService.OnMessageReceived -= HandleServerOnChatMessage;
        GlobalServiceLocator.LobbyService.OnHowManyPlayersAndGames -= HandleServerOnHowManyPlayersAndGames;
        GlobalServiceLocator.ChatService.OnUserVotedRepick -= HandleOnUserVotedRepick;
        GlobalServiceLocator.LobbyService.OnVotedRepickHost -= HandleServerOnVotedRepickHost;
        GlobalServiceLocator.LobbyService.OnNoLongerHost -= HandleOnNoLongerHost;
        GlobalServiceLocator.LobbyService.OnHostChanged -= HandleServerOnHostChanged;
        GlobalServiceLocator.LobbyService.OnUserLeftLobby -= HandleOnUserLeftLobby;
        GlobalServiceLocator.LobbyService.OnStartCancelled -= HandleServerOnStartCancelled;
        GlobalServiceLocator.ChatService.OnDoNotSpam -= HandleOnDoNotSpam;
        Debug.Log("LobbySceneChatListener destroyed.");
    }
}
