/*
 * Relays game-server and chat-service events into two chat views, chatBox and chatLog. It turns
 * event data into localized text built from string-table keys through l10n, with a matching style
 * from l10nStyle. chatBox is cleared on day and night transitions, while chatLog is never cleared
 * here. Start waits for services, subscribes the handlers and captures the game state; OnDestroy
 * removes the service subscriptions. Some notices are queued and flushed only when the next night
 * starts, and deaths are told through coroutines that space out cause and role reveal using the
 * game mode's timing profile. The one outbound path is typed input, which is checked for name
 * choice and blackmail before going to the chat service.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls l10n, l10nStyle and PlaySound unqualified; they are not declared in this class, so they
/// come through UIController.
/// </summary>
public class GameSceneChatListener : UIController
{
    /// <summary>
    /// Gets immediate notices and the flushed night queue, and is cleared at each day or night
    /// transition. It also raises OnChatInput for typed text and owns the ChatStyles table used to
    /// build ChatMessage objects.
    /// </summary>
    public ChatController chatBox;
    /// <summary>
    /// Gets most of the same lines as chatBox, plus the day and night headers and the delayed
    /// cause-of-death and role-reveal lines, which never reach chatBox.
    /// </summary>
    public ChatLogController chatLog;

    /// <summary>
    /// GetPlayerNameMarkup converts this with ToHtmlStringRGB, so only its RGB channels affect name
    /// color; its alpha is dropped.
    /// </summary>
    public Color PlayerNameColor;

    /// <summary>
    /// Holds the reference to the game state's player list that Start reads. Only the vote handlers
    /// index it, by the positions the events pass; everything else goes through
    /// ActiveGameState.Players. It stays null until Start has run past its service wait.
    /// </summary>
    private List<Player> players_;
    /// <summary>
    /// Captured once in Start and never refreshed. Handlers read the phase, the local player (Me),
    /// PlayerOnTrial, Players and GameMode from it.
    /// </summary>
    private GameState ActiveGameState;

    /// <summary>
    /// Reset to GameMode.TrialCount when the day starts and lowered by one on each innocent
    /// verdict. HandleServerOnVoting reads it to pick its message. For example, with TrialCount 3
    /// and one pardon, the next voting notice reports 2 trials with the plural string.
    /// </summary>
    private int trialsRemaining_;

    /// <summary>
    /// While the phase is Lobby, typed chat is refused until this becomes true. Only
    /// HandleOnUserChosenName sets it, and Start resets it.
    /// </summary>
    private bool userHasChosenName_;

    /// <summary>
    /// Notices that must show at the start of the next night rather than now: jail, medium, trap,
    /// vampire, hauled-off and vigilante notices. HandleServerOnNightStart adds them to chatBox
    /// after clearing it, then empties the list.
    /// </summary>
    private List<ChatMessage> queuedNightChatBoxMessages_ = new List<ChatMessage>();
    /// <summary>
    /// chatLog counterpart of the list above. Each handler adds the same ChatMessage instance to
    /// both lists. It is flushed after the night header is written, so these lines follow the
    /// header in the log.
    /// </summary>
    private List<ChatMessage> queuedNightChatLogMessages_ = new List<ChatMessage>();

    // Use this for initialization
    IEnumerator Start()
    {
        // Suspends this coroutine until the custom yield instruction finishes, so the
        // GlobalServiceLocator services are not touched earlier. Events raised during this wait
        // reach no handler here.
        yield return new WaitForServiceInitialization();

        Debug.Log("Initializing GameSceneChatListener listeners.");

        // Each service subscription in this block has a matching removal in OnDestroy; when adding
        // or removing an event here, change both lists together.
        GlobalServiceLocator.GameService.OnUserLeftGame += HandleOnUserLeftGame;
        GlobalServiceLocator.GameService.OnUserDisconnected += HandleOnUserDisconnected;
        GlobalServiceLocator.ChatService.OnMessageReceived += HandleOnChatMessage;
        GlobalServiceLocator.ChatService.OnDoNotSpam += HandleOnDoNotSpam;
        GlobalServiceLocator.GameService.OnStringTableMessage += HandleOnStringTableMessage;
        GlobalServiceLocator.GameService.OnUserChosenName += HandleOnUserChosenName;
        GlobalServiceLocator.GameService.OnFullMoonNight += HandleOnFullMoonNight;
        GlobalServiceLocator.GameService.OnUserVoted += HandleOnUserVoted;
        GlobalServiceLocator.GameService.OnUserChangedVote += HandleOnUserChangedVote;
        GlobalServiceLocator.GameService.OnUserCanceledVote += HandleOnUserCanceledVote;
        GlobalServiceLocator.GameService.OnTellJudgmentVotes += HandleOnTellJudgementVotes;
        GlobalServiceLocator.GameService.OnGuilty += HandleOnGuilty;
        GlobalServiceLocator.GameService.OnInnocent += HandleOnInnocent;
        GlobalServiceLocator.GameService.OnPlayerDied += HandleServerOnPlayerDied;
        // These phase events drive the chatBox clearing, the day and night headers in chatLog, the
        // flush of the queued night notices and the trial counter reset.
        GlobalServiceLocator.GameService.OnFirstDayTransition += HandleServerOnFirstDayTransition;
        GlobalServiceLocator.GameService.OnNight += HandleServerOnNightStart;
        GlobalServiceLocator.GameService.OnDay += HandleServerOnDayStart;
        GlobalServiceLocator.GameService.OnDayTransition += HandlerServerOnDayTransition;
        GlobalServiceLocator.GameService.OnVoting += HandleServerOnVoting;
        GlobalServiceLocator.GameService.OnLookoutNightAbilityMessage += HandleServerOnLookoutNightAbilityMessage;
        GlobalServiceLocator.GameService.OnUserDied += HandleOnUserDied;
        GlobalServiceLocator.GameService.OnBroughtBackToLife += HandleOnBroughtBackToLife;
        GlobalServiceLocator.GameService.OnBeingJailed += HandleOnBeingJailed;
        GlobalServiceLocator.GameService.OnJailedTarget += HandleOnJailedTarget;
        GlobalServiceLocator.GameService.OnJudgementVoted += HandleOnJudgementVoted;
        GlobalServiceLocator.GameService.OnChangedJudgementVote += HandleOnChangedJudgementVote;
        GlobalServiceLocator.GameService.OnCanceledJudgementVote += HandleOnCancelJudgementVote;
        GlobalServiceLocator.GameService.OnExecutionerCompletedGoal += HandleOnExecutionerCompletedGoal;
        GlobalServiceLocator.GameService.OnJesterCompletedGoal += HandleOnJesterCompletedGoal;
        GlobalServiceLocator.GameService.OnMayorRevealed += HandleOnMayorRevealed;
        GlobalServiceLocator.GameService.OnFactionTargeting += HandleOnFactionTargeting;
        GlobalServiceLocator.GameService.OnTellJanitorTargetsRole += HandleOnTellJanitorTargetsRole;
        GlobalServiceLocator.GameService.OnTellJanitorTargetsWill += HandleOnTellJanitorTargetsWill;
        GlobalServiceLocator.GameService.OnGameOver += HandleOnGameOver;
        GlobalServiceLocator.GameService.OnMafiosoPromoted += HandleOnMafiosoPromoted;
        GlobalServiceLocator.GameService.OnMafiaPromoted += HandleOnMafiaPromoted;
        GlobalServiceLocator.GameService.OnExecutionerConverted += HandleOnExecutionerConverted;
        GlobalServiceLocator.GameService.OnMafiaWasJailed += HandleOnMafiaWasJailed;
        GlobalServiceLocator.GameService.OnInvalidName += HandleOnInvalidName;
        GlobalServiceLocator.GameService.OnVigilanteKilledTown += HandleOnVigilanteKilledTown;
        GlobalServiceLocator.GameService.OnNotifyUsersOfPrivateMessage += HandleOnNotifyUsersOfPrivateMessage;
        GlobalServiceLocator.GameService.OnPrivateMessageSent += HandleOnPrivateMessageSent;
        GlobalServiceLocator.GameService.OnPrivateMessageReceived += HandleOnPrivateMessageReceived;
        GlobalServiceLocator.GameService.OnPrivateMessageCommunicated += HandleOnPrivateMessageCommunicated;
        GlobalServiceLocator.GameService.OnMediumIsTalkingToUs += HandleOnMediumIsTalkingToUs;
        GlobalServiceLocator.GameService.OnMediumCommunicating += HandleOnMediumCommunicating;

        GlobalServiceLocator.GameService.OnSpyNightAbilityMessage += HandleOnSpyNightAbilityMessage;
        GlobalServiceLocator.GameService.OnOneDayBeforeStalemate += HandleOnOneDayBeforeStalemate;
        GlobalServiceLocator.GameService.OnIdentify += HandleOnIdentify;
        GlobalServiceLocator.GameService.OnVampireHunterPromoted += HandleOnVampireHunterPromoted;
        GlobalServiceLocator.GameService.OnVampireVisited += HandleOnVampireVisited;
        GlobalServiceLocator.GameService.OnTrackerNightAbility += HandleOnTrackerNightAbility;
        GlobalServiceLocator.GameService.OnSpyNightInfo += HandleServerOnSpyNightInfo;
        GlobalServiceLocator.GameService.OnAmbusherNightAbility += HandleServerOnAmbusherNightAbility;
        GlobalServiceLocator.GameService.OnGuardianAngelProtection += HandleServerOnGuardianAngelProtection;
        GlobalServiceLocator.GameService.OnHasNecronomicon += HandleServerOnHasNecronomicon;
        GlobalServiceLocator.GameService.OnPsychicNightAbility += HandleOnPsychicNightAbility;
        GlobalServiceLocator.GameService.OnTrapperNightAbility += HandleOnTrapperNightAbility;
        GlobalServiceLocator.GameService.OnPestilenceConversion += HandleOnPestilenceConversion;
        GlobalServiceLocator.GameService.OnJuggernautKills += HandleOnJuggernautKills;
        GlobalServiceLocator.GameService.OnCovenGotNecronomicon += HandleOnCovenGotNecronomicon;
        GlobalServiceLocator.GameService.OnNecronomiconChangedHands += HandleServerOnNecronomiconChangedHands;
        GlobalServiceLocator.GameService.OnGuardianAngelPromoted += HandleOnGuardianAngelPromoted;
        GlobalServiceLocator.GameService.OnVIPTarget += HandleOnVIPTarget;
        GlobalServiceLocator.GameService.OnLoverTarget += HandleOnLoverTarget;
        GlobalServiceLocator.GameService.OnRivalTarget += HandleOnRivalTarget;
        GlobalServiceLocator.GameService.OnPlagueSpread += HandleOnPlagueSpread;
        GlobalServiceLocator.GameService.OnTellTownAmnesiacChangedRole += HandleOnTellTownAmnesiacChangedRole;
        GlobalServiceLocator.GameService.OnTrapperTrapReady += HandleOnTrapperTrapReady;
        GlobalServiceLocator.GameService.OnPirateDuelOutcome += HandleOnPirateDuelOutcome;
        GlobalServiceLocator.GameService.OnVampiresCanConvert += HandleOnVampiresCanConvert;

        // Chat-service events for ignore status, whisper commands and bad commands. Their handlers
        // answer mostly in chatBox only.
        GlobalServiceLocator.ChatService.OnIgnoreStatusChanged += HandleOnIgnoreStatusChanged;
        GlobalServiceLocator.ChatService.OnUserWhispered += HandleOnUserWhispered;
        GlobalServiceLocator.ChatService.OnInvalidChatCommand += HandleOnInvalidChatCommand;

        GlobalServiceLocator.GameService.OnTauntResult += HandleOnTauntResult;

        // Both fields keep the references read here. Handlers that index players by position
        // depend on them being set, so no handler should run before this point.
        players_ = GlobalServiceLocator.GameService.ActiveGameState.Players;
        ActiveGameState = GlobalServiceLocator.GameService.ActiveGameState;

        // Each time Start runs, lobby chat is locked again until a name-chosen event arrives.
        userHasChosenName_ = false;

        // Subscribed last, after ActiveGameState is set, because HandleOnChatInput reads it as
        // soon as the user types.
        chatBox.OnChatInput += HandleOnChatInput;
    }

    /// <summary>
    /// Writes one line to both views. A player with no name gets the generic string, since there is
    /// no name to put in %name%; otherwise the named string is used. HandleOnUserDisconnected also
    /// routes here.
    /// </summary>
    protected void HandleOnUserLeftGame(Player player)
    {

        string resourceStringKey = string.Empty;
        string message = string.Empty;

        if (string.IsNullOrEmpty(player.Name))
        {
            //Player left in lobby
            resourceStringKey = "GUI_SOMEONE_HAS_LEFT_THE_GAME";
            message = l10n(resourceStringKey);
        }
        else
        {
            //Player left in game
            resourceStringKey = "GUI_XHAS_LEFT_THE_GAME";
            // Uses the bold name with a position sprite only when that is enabled, not the colored
            // markup with an always-present sprite that most other notices use.
            message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(player.Position));
        }

        // The style comes from the same resource key as the text, so a line's look follows its
        // string-table entry.
        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));


    }

    protected void HandleOnUserDisconnected(Player player)
    {
        // Disconnects are reported with exactly the same text and style as a player leaving.
        HandleOnUserLeftGame(player);
    }

    /// <summary>
    /// position is the speaker's index; source either equals position, meaning the player's own
    /// chat, or names a channel whose label comes from CHAT_SOURCE_&lt;source&gt;. Text from
    /// ignored players or that is blank after trimming is dropped. Otherwise the trimmed text goes
    /// to both views with a channel or dead style and a chat sound.
    /// </summary>
    protected void HandleOnChatMessage(int position, string text, int source)
    {

        // Whitespace-only messages show nothing and play no sound. text must be non-null, since
        // Trim is called on it.
        if (!string.IsNullOrEmpty(text.Trim()))
        {
            bool isGroupChat = false;

            // position must be a valid index into Players. The Ignored flag read here is kept up
            // to date by HandleOnIgnoreStatusChanged.
            if (!ActiveGameState.Players[position].Ignored)
            {
                // Example: position 4 with source 4 shows player 4's name, while position 4 with
                // source 30 shows l10n("CHAT_SOURCE_30").
                string sourceName = position == source ? ActiveGameState.Players[position].Name : l10n("CHAT_SOURCE_" + source);

                string style = "";

                // The channel check runs first, so a dead speaker on source 45 or 30 gets the
                // channel style, not dead_chat.
                if (source == 45 || source == 30)
                {
                    isGroupChat = true;

                    //Medium Chat or Jailor Chat
                    if (source == 45)
                    {
                        style = "medium";
                    }
                    else if (source == 30)
                    {
                        style = "jailor";
                    }

                }
                else if (!ActiveGameState.Players[position].IsAlive)
                {
                    style = "dead_chat";
                }

                // Channel lines use the AddUserMessage overload without a position argument;
                // ordinary lines pass the speaker's position.
                if (isGroupChat)
                {
                    chatBox.AddUserMessage(sourceName, text.Trim(), style);
                    chatLog.AddUserMessage(sourceName, text.Trim(), style);
                }
                else
                {
                    chatBox.AddUserMessage(position, sourceName, text.Trim(), style);
                    chatLog.AddUserMessage(position, sourceName, text.Trim(), style);
                }

                // Played only for lines that were shown, not for ignored or blank ones.
                PlaySound("Sound/Common/ChatboxSound");
            }
        }
    }

    /// <summary>
    /// Shown in chatBox only and never written to chatLog. The key suffix is the spam type as
    /// given, so type 2 reads GUI_DO_NOT_SPAM_2.
    /// </summary>
    protected void HandleOnDoNotSpam(int spamType)
    {
        string resourceStringKey = "GUI_DO_NOT_SPAM_" + spamType;
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
    }

    protected void HandleOnStringTableMessage(int id)
    {

        string resourceStringKey = "";

        // Under the Coven permission level a GAME_COVEN<id> string is used when it exists,
        // otherwise GAME_<id>. Example: id 12 in Coven mode uses GAME_COVEN12 when present and
        // falls back to GAME_12. Note there is no underscore after COVEN.
        if (ActiveGameState.GameMode.PermissionLevel == PermissionLevel.Coven && GlobalServiceLocator.LocalizationService.StringExists("GAME_COVEN" + id))
        {
            resourceStringKey = "GAME_COVEN" + id;
        }
        else
        {
            resourceStringKey = "GAME_" + id;
        }

        string message = l10n(resourceStringKey);
        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// The message is the raw name, a space, then the localized text for stringTableId. The name
    /// gets no bold, color or sprite markup.
    /// </summary>
    protected void HandleOnUserChosenName(int position, string name, int stringTableId)
    {

        // Unlocks lobby chat input in HandleOnChatInput. It is set whatever position the event
        // carries.
        userHasChosenName_ = true;

        string resourceStringKey = "GAME_" + stringTableId;
        string message = name + " " + l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }

    /// <summary>
    /// source and target index players_. %name1% is the voter and %name2% is the player voted
    /// against, both as colored markup with a position sprite.
    /// </summary>
    protected void HandleOnUserVoted(int source, int target)
    {

        string resourceStringKey = "GUI_XUSER_VOTED_AGAINST_Y";
        string message = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(players_[source].Position)).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(players_[target].Position));
        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }

    /// <summary>
    /// The message names the voter and the new choice (current) only.
    /// </summary>
    protected void HandleOnUserChangedVote(int source, int previous, int current)
    {

        string resourceStringKey = "GUI_XUSER_CHANGED_VOTE";
        string message = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(players_[source].Position)).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(players_[current].Position));
        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }

    /// <summary>
    /// The message names only the player who withdrew the vote.
    /// </summary>
    protected void HandleOnUserCanceledVote(int source, int target)
    {

        string resourceStringKey = "GUI_XUSER_CANCELED_VOTE";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(players_[source].Position));
        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }

    /// <summary>
    /// The global full-moon line goes to both views. The role's own FullMoonNotice follows in the
    /// "notice" style, but only when the role defines one and the local player is alive.
    /// </summary>
    protected void HandleOnFullMoonNight()
    {
        string resourceStringKey = "GAME_100";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

        if (!string.IsNullOrEmpty(ActiveGameState.Me.CurrentRole.FullMoonNotice) && ActiveGameState.Me.IsAlive)
        {
            message = ActiveGameState.Me.CurrentRole.FullMoonNotice;
            chatBox.AddMessage(message, "notice");
            chatLog.AddMessage(message, "notice");
        }
    }

    /// <summary>
    /// Vote codes 1, 2 and 3 map to guilty, innocent and abstain; 1 and 2 share one template and
    /// differ only in the %verdict% text.
    /// </summary>
    protected void HandleOnTellJudgementVotes(int position, int vote)
    {
        string resourceStringKey = "";
        string resourceStringReplacement = "";

        switch (vote)
        {
            case 1:
                resourceStringKey = "GUI_XJUDGEMENT_VOTED_Y";
                resourceStringReplacement = l10n("GUI_GUILTY");
                break;
            case 2:
                resourceStringKey = "GUI_XJUDGEMENT_VOTED_Y";
                resourceStringReplacement = l10n("GUI_INNOCENT");
                break;
            case 3:
                resourceStringKey = "GUI_XABSTAINED";
                resourceStringReplacement = l10n("GUI_ABSTAINED");
                break;
            default: break;
        }

        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        // Replacing %verdict% does nothing when the chosen template lacks that placeholder, so the
        // abstain case works whether or not its string uses it.
        message = message.Replace("%verdict%", resourceStringReplacement);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }


    /// <summary>
    /// Each pardon lowers trialsRemaining_ by one, so the next voting notice reports one trial
    /// fewer.
    /// </summary>
    protected void HandleOnInnocent(int innocentVotes, int guiltyVotes)
    {

        trialsRemaining_--;

        // Read from the game state when the verdict arrives; it must be non-null here, since its
        // Position is used at once.
        Player playerOnTrial = ActiveGameState.PlayerOnTrial;

        string resourceStringKey = "GUI_TOWN_DECIDED_TO_PARDON_THEM";
        // %x% is the innocent count and %y% the guilty count, each bold. Example: innocentVotes 5
        // and guiltyVotes 2 give "<b>5</b>" for %x% and "<b>2</b>" for %y%.
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(playerOnTrial.Position)).Replace("%x%", string.Format("<b>{0}</b>", innocentVotes.ToString())).Replace("%y%", string.Format("<b>{0}</b>", guiltyVotes.ToString()));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    protected void HandleOnGuilty(int innocentVotes, int guiltyVotes)
    {

        Player playerOnTrial = ActiveGameState.PlayerOnTrial;

        string resourceStringKey = "GUI_TOWN_DECIDED_TO_LYNCH_THEM";
        // The order is reversed compared with HandleOnInnocent: here %x% takes the guilty count
        // and %y% the innocent count.
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(playerOnTrial.Position)).Replace("%x%", string.Format("<b>{0}</b>", guiltyVotes.ToString())).Replace("%y%", string.Format("<b>{0}</b>", innocentVotes.ToString()));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

    }

    /// <summary>
    /// Builds the cause-of-death and role-reveal lines at once, then hands them to
    /// TellLastWillDeathNoteRole, which writes them to chatLog on a timed schedule. A null player
    /// or null DeathInfo produces nothing. For a lynched player, the died-last-night line and the
    /// cause lines are skipped, and only the role reveal is scheduled.
    /// </summary>
    private void HandleServerOnPlayerDied(Player player)
    {
        if (player != null)
        {
            if (player.DeathInfo != null)
            {
                // These lists pass to the coroutine, which reads them later; they are not changed
                // again after it starts.
                var chatLogKilledHowMessages = new List<ChatMessage>();
                var chatLogRoleMessage = new List<ChatMessage>();

                //Check if killed by execution (or last will note).
                if (!player.DeathInfo.WasLynched)
                {
                    //Get gender tag
                    string genderStringTableKey = l10n(GlobalServiceLocator.CharacterService.GetCharacterGenderStringTableKey(player.CharacterId));

                    //write, "X died. Here's how they died..." to chat
                    string resourceStringKey = "GUI_XDIED_LAST_NIGHT";
                    // This headline goes to both views at once. The cause lines built below reach
                    // only chatLog, several seconds later.
                    string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(player.Position));
                    chatBox.AddMessage(message, l10nStyle(resourceStringKey));
                    chatLog.AddMessage(message, l10nStyle(resourceStringKey));

                    //write, "X was killed by..." to chat
                    for (int i = 0; i < player.DeathInfo.How.Count; i++)
                    {

                        // Each entry in DeathInfo.How adds one cause line, in list order.
                        string resourceStringKeyReason = string.Empty;

                        // The first cause uses suffix _2 and later causes use _1. Example: How =
                        // [3, 7] gives GUI_XDIED_REASON3_2 then GUI_XDIED_REASON7_1.
                        if (i == 0)
                        {
                            resourceStringKeyReason = "GUI_XDIED_REASON" + player.DeathInfo.How[i] + "_2";
                        }
                        else
                        {
                            resourceStringKeyReason = "GUI_XDIED_REASON" + player.DeathInfo.How[i] + "_1";
                        }

                        // %gender% takes the localized form of the gender key the character
                        // service returns for this character.
                        string messageReason = l10n(resourceStringKeyReason).Replace("%gender%", genderStringTableKey);

                        // %role% is filled with the killer's name, bold and in the killer's color,
                        // only when the rules have a Killers map, it contains this cause id, and
                        // the entry has a name. In any other case the placeholder text is left as
                        // it is.
                        if (GlobalServiceLocator.GameRulesService.GetGameRules().Killers != null)
                        {
                            switch (GlobalServiceLocator.GameRulesService.GetGameRules().Killers.Count > 0 && GlobalServiceLocator.GameRulesService.GetGameRules().Killers.ContainsKey(player.DeathInfo.How[i]))
                            {
                                case true:

                                    Killer killer = GlobalServiceLocator.GameRulesService.GetGameRules().Killers[player.DeathInfo.How[i]];

                                    if (killer != null && !string.IsNullOrEmpty(killer.Name))
                                    {
                                        // ToHtmlStringRGB returns six hex digits with no leading
                                        // '#', so the format string adds it.
                                        string formattedRoleName = string.Format("<color=#{0}><b>{1}</b></color>", ColorUtility.ToHtmlStringRGB(killer.NameColor), killer.Name);
                                        messageReason = messageReason.Replace("%role%", formattedRoleName);
                                    }

                                    break;

                                default:

                                    break;
                            }
                        }

                        // The style is looked up by each reason's own key, so different causes can
                        // be styled differently.
                        ChatMessage chatMessageReason = new ChatMessage(messageReason, chatBox.ChatStyles[l10nStyle(resourceStringKeyReason)]);
                        chatLogKilledHowMessages.Add(chatMessageReason);
                    }
                }

                //write, "X was..." to chat
                if (player.IsRoleKnown)
                {

                    // White is used when the player has no current role.
                    string htmlColor = player.CurrentRole != null ? ColorUtility.ToHtmlStringRGB(player.CurrentRole.Color) : ColorUtility.ToHtmlStringRGB(Color.white);
                    string formattedRoleName = string.Format("<color=#{0}><b>{1}</b></color>", htmlColor, player.CurrentRole.Name);

                    // This line uses the ChatStyles entry under string.Empty rather than a style
                    // derived from a resource key.
                    ChatMessage chatMessageRoleReveal = new ChatMessage(l10n("GUI_XROLE_WAS_Y").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(player.Position)).Replace("%role%", formattedRoleName), chatBox.ChatStyles[string.Empty]);
                    chatLogRoleMessage.Add(chatMessageRoleReveal);
                }
                else
                {
                    // Used when the role is not known; the line then gives only the player's name.
                    ChatMessage chatMessageRoleReveal = new ChatMessage(l10n("GUI_WE_COULD_NOT_DETERMINE_XROLE").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(player.Position)), chatBox.ChatStyles[string.Empty]);
                    chatLogRoleMessage.Add(chatMessageRoleReveal);
                }

                // Each death starts its own coroutine, so several deaths reported close together
                // run overlapping timelines. The first wait comes from
                // TimingProfile["notice_who_died"].
                StartCoroutine(TellLastWillDeathNoteRole(player, chatLogKilledHowMessages, chatLogRoleMessage, ActiveGameState.GameMode.TimingProfile["notice_who_died"]));
            }
        }
    }

    /// <summary>
    /// Timeline for one death, counted from its start: the cause lines appear after 4 s alongside
    /// the main wait; then come the notice_who_died delay, the last-will wait, the death-note wait
    /// if there is a note, and finally the role reveal. Example: delay 5, no will and no note gives
    /// causes at 4 s and the role at 5 + 3 = 8 s.
    /// </summary>
    private IEnumerator TellLastWillDeathNoteRole(Player player, List<ChatMessage> chatLogKilledHowMessages, List<ChatMessage> chatLogRoleMessage, float delay)
    {
        //Report the XPlayer Died Here's How They Died to chat log

        //Check if killed by execution (or last will note).
        if (!player.DeathInfo.WasLynched)
        {
            // Started as a separate coroutine rather than yielded, so its fixed 4 s pause runs in
            // parallel with the delay below instead of adding to it.
            StartCoroutine(RevealHowDied(chatLogKilledHowMessages));
        }

        yield return new WaitForSeconds(delay);

        //Check for Last Will
        yield return HandleLastWillDelay(player);

        //Handle Note Left
        if (!string.IsNullOrEmpty(player.DeathNote))
        {
            // Together with the next line this waits exactly notice_death_note seconds in total, 3
            // + (x − 3). For example, 8 gives 3 + 5 = 8 s.
            yield return new WaitForSeconds(3.0f);
            yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_death_note"] - 3.0f);
        }

        // Yielded, so this coroutine finishes only after the role lines are written and the
        // role-reveal pause has passed.
        yield return RevealRole(player, chatLogRoleMessage);
    }

    /// <summary>
    /// Waits a fixed 4 s, then writes every cause line to chatLog in order. An empty list writes
    /// nothing.
    /// </summary>
    private IEnumerator RevealHowDied(List<ChatMessage> chatLogKilledHowMessages)
    {
        //Start the phase of
        //time when the way they
        //died is revealed.
        yield return new WaitForSeconds(4.0f);

        foreach (ChatMessage message in chatLogKilledHowMessages)
        {
            chatLog.AddMessage(message);
        }
    }

    /// <summary>
    /// Waits longer only when there is a last will and the role is known: 3 + (notice_last_will −
    /// 0.75) seconds; otherwise 3 s. Example: notice_last_will 10 gives 3 + 9.25 = 12.25 s. A will
    /// whose owner's role is unknown gets only 3 s.
    /// </summary>
    private IEnumerator HandleLastWillDelay(Player player)
    {
        bool roleIsKnown = player.IsRoleKnown;

        if (!string.IsNullOrEmpty(player.LastWill) && roleIsKnown)
        {
            yield return new WaitForSeconds(3.0f);
            yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_last_will"] - 0.75f);
        }
        else
        {
            yield return new WaitForSeconds(3.0f);
        }
    }


    /// <summary>
    /// Writes the role lines at once, then holds for notice_role_reveal seconds. Since the caller
    /// yields this last, that pause delays only the end of the death coroutine, not any output.
    /// </summary>
    private IEnumerator RevealRole(Player player, List<ChatMessage> chatLogRoleMessage)
    {
        //Tell the client to reveal details about
        //the player like their role

        foreach (ChatMessage message in chatLogRoleMessage)
        {
            chatLog.AddMessage(message);
        }

        yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_role_reveal"]);

    }

    /// <summary>
    /// Day 1 clears chatBox and writes a header to chatLog only. The number is always 1 here; later
    /// days go through HandlerServerOnDayTransition.
    /// </summary>
    private void HandleServerOnFirstDayTransition()
    {
        chatBox.Clear();

        string resourceStringKey = "GUI_DAY_NUMBER";
        string message = l10n("GUI_DAY_NUMBER") + " 1";
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// The order matters: clear chatBox, flush the queued box notices into it, write the night
    /// header to chatLog, flush the queued log notices after it, then add the local role's night
    /// notices. Queuing exists so that notices raised earlier survive the clear at the start of
    /// this method.
    /// </summary>
    private void HandleServerOnNightStart(int nightNumber)
    {
        chatBox.Clear();

        foreach (ChatMessage message in queuedNightChatBoxMessages_)
        {
            chatBox.AddMessage(message);
        }

        // Emptied after flushing so the same notices do not return the following night.
        queuedNightChatBoxMessages_.Clear();

        chatLog.AddMessage(l10n("GUI_NIGHT_NUMBER") + " " + nightNumber, l10nStyle("GUI_NIGHT_NUMBER"));

        foreach (ChatMessage message in queuedNightChatLogMessages_)
        {
            chatLog.AddMessage(message);
        }

        queuedNightChatLogMessages_.Clear();


        // An ability-count notice is shown only when the role has the NightAbility tag and not
        // NightAbilityIsSilent, the local player is alive, and AbilitiesRemaining is -1 or
        // higher... more precisely above -1; a value of -1 or lower suppresses it.
        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.NightAbility) && ActiveGameState.Me.AbilitiesRemaining > -1 && !ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.NightAbilityIsSilent) && ActiveGameState.Me.IsAlive)
        {
            string resourceStringKey = "";

            // Exactly 1 remaining uses the singular key; 0 or more than 1 uses the plural key.
            // Example: role Id 7 with 2 left gives GUI_ROLE_7_NIGHT_PLURAL with %number% set to 2.
            if (ActiveGameState.Me.AbilitiesRemaining == 1)
            {
                resourceStringKey = "GUI_ROLE_" + ActiveGameState.Me.CurrentRole.Id + "_NIGHT";
            }
            else if (ActiveGameState.Me.AbilitiesRemaining >= 0)
            {
                resourceStringKey = "GUI_ROLE_" + ActiveGameState.Me.CurrentRole.Id + "_NIGHT_PLURAL";
            }

            string message = l10n(resourceStringKey).Replace("%number%", ActiveGameState.Me.AbilitiesRemaining.ToString());

            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }

        // Reads ActiveGameState.NightNumber, not the nightNumber argument. On night 1, a role
        // tagged DeferredAbilityUse gets its GUI_ROLE_<Id>_MUST_WAIT notice in both views.
        if (ActiveGameState.NightNumber == 1 && ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.DeferredAbilityUse))
        {
            string resourceStringKey = "GUI_ROLE_" + ActiveGameState.Me.CurrentRole.Id + "_MUST_WAIT";

            string message = l10n(resourceStringKey);

            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    private void HandleServerOnDayStart(int dayNumber)
    {
        // Day start only resets the trial counter; no message is written.
        trialsRemaining_ = ActiveGameState.GameMode.TrialCount;
    }

    /// <summary>
    /// Same as the first-day transition, but the header carries the dayNumber argument, for example
    /// "Day" text followed by " 4".
    /// </summary>
    private void HandlerServerOnDayTransition(int dayNumber)
    {
        chatBox.Clear();

        string resourceStringKey = "GUI_DAY_NUMBER";
        string message = l10n("GUI_DAY_NUMBER") + " " + dayNumber;

        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Picks a message from trialsRemaining_: 2 or more uses the plural string with %number%,
    /// exactly 1 the single string, and 0 or less the no-trials string.
    /// </summary>
    private void HandleServerOnVoting(int timeRemaining)
    {

        string resourceStringKey = "";
        string message = "";

        if (trialsRemaining_ > 1)
        {
            resourceStringKey = "GUI_TRIALS_REMAINING_PLURAL";
            message = l10n(resourceStringKey).Replace("%number%", trialsRemaining_.ToString());
        }
        else if (trialsRemaining_ == 1)
        {
            resourceStringKey = "GUI_TRIALS_REMAINING_SINGLE";
            message = l10n(resourceStringKey);
        }
        else
        {
            resourceStringKey = "GUI_NO_TRIALS_REMAINING";
            message = l10n(resourceStringKey);
        }

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Names the player on trial in both views; PlayerOnTrial must be non-null when this runs.
    /// </summary>
    private void HandleServerOnDefenseTransition()
    {

        Player playerOnTrial = ActiveGameState.PlayerOnTrial;
        string resourceStringKey = "GUI_TOWN_PUT_THEM_ON_TRIAL";

        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(playerOnTrial.Position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// One line naming the visitor at the given position.
    /// </summary>
    private void HandleServerOnLookoutNightAbilityMessage(int position)
    {
        string resourceStringKey = "GUI_THEY_VISITED_YOUR_TARGET";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnUserDied()
    {
        string resourceStringKey = "GUI_YOU_HAVE_DIED";
        string message = l10n("GUI_YOU_HAVE_DIED");

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// One line per id, in array order, each with its own key and style. An empty array writes
    /// nothing.
    /// </summary>
    private void HandleServerOnSpyNightInfo(int[] spyMessageIds)
    {
        foreach (int spyMessageId in spyMessageIds)
        {
            string resourceStringKey = "GAME_SPY_RESULT_" + spyMessageId;
            string message = l10n(resourceStringKey);

            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    private void HandleOnBroughtBackToLife()
    {
        string resourceStringKey = "GUI_YOU_WERE_RESURRECTED";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Queued rather than shown, so it appears when the next night starts, after chatBox has been
    /// cleared.
    /// </summary>
    private void HandleOnBeingJailed()
    {
        string resourceStringKey = "GUI_YOU_WERE_JAILED";
        ChatMessage chatMessageBeingJailed = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageBeingJailed);
        queuedNightChatLogMessages_.Add(chatMessageBeingJailed);
    }

    /// <summary>
    /// Queues the jailed-someone notice. When hasKilledTown is true, it also queues the
    /// can't-kill-again notice after it, so the two show in that order.
    /// </summary>
    private void HandleOnJailedTarget(int position, bool hasKilledTown)
    {
        string resourceStringKey = "GUI_YOU_JAILED_SOMEONE";
        ChatMessage chatMessageJailedTarget = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageJailedTarget);
        queuedNightChatLogMessages_.Add(chatMessageJailedTarget);

        if (hasKilledTown)
        {
            resourceStringKey = "GUI_JAILOR_CANT_KILL_AGAIN";

            ChatMessage chatMessageJailorCantKillAgain = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

            queuedNightChatBoxMessages_.Add(chatMessageJailorCantKillAgain);
            queuedNightChatLogMessages_.Add(chatMessageJailorCantKillAgain);
        }
    }

    /// <summary>
    /// Names only the voter; the actual verdict per voter is reported through
    /// HandleOnTellJudgementVotes.
    /// </summary>
    private void HandleOnJudgementVoted(int position)
    {
        string resourceStringKey = "GUI_XJUDGEMENT_HAS_VOTED";
        string message;

        message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnChangedJudgementVote(int position)
    {
        string resourceStringKey = "GUI_XJUDGEMENT_CHANGED_VOTE";
        string message;

        message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnCancelJudgementVote(int position)
    {
        string resourceStringKey = "GUI_XJUDGEMENT_CANCELLED";
        string message;

        message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnExecutionerCompletedGoal()
    {
        string resourceStringKey = "GUI_EXECUTIONER_COMPLETED_GOAL";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnJesterCompletedGoal()
    {
        string resourceStringKey = "GUI_JESTER_COMPLETED_GOAL";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnMayorRevealed(int position)
    {
        string resourceStringKey = "GUI_XMAYOR_REVEALED";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// The remembered role is shown in its own color and bold through GetRoleNameMarkup.
    /// </summary>
    private void HandleOnTellTownAmnesiacChangedRole(Role role)
    {
        string resourceStringKey = "GUI_AMNESIAC_REMEMBERED_ROLE_X";
        string message = l10n(resourceStringKey).Replace("%role%", GetRoleNameMarkup(role));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// The key suffix is the enum's integer value plus one. For example, (int)status 0 gives
    /// GUI_ROLE_48_FEEDBACK1, which is also the key HandleOnTrapperNightAbility uses. The notice is
    /// queued for the next night.
    /// </summary>
    private void HandleOnTrapperTrapReady(TrapStatus status)
    {
        int statusId = (int)status + 1;
        string resourceStringKey = "GUI_ROLE_48_FEEDBACK" + statusId.ToString();

        ChatMessage chatMessageTrapReady = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageTrapReady);
        queuedNightChatLogMessages_.Add(chatMessageTrapReady);
    }

    /// <summary>
    /// Queued for the next night start; canConvert only picks between the two keys.
    /// </summary>
    private void HandleOnVampiresCanConvert(bool canConvert)
    {
        string resourceStringKey = "";

        if (canConvert)
        {
            resourceStringKey = "GUI_VAMP_CAN_BITE_TONIGHT";
        }
        else
        {
            resourceStringKey = "GUI_VAMP_CANT_BITE_TONIGHT";
        }

        ChatMessage chatMessageVampiresCanConvert = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageVampiresCanConvert);
        queuedNightChatLogMessages_.Add(chatMessageVampiresCanConvert);
    }

    /// <summary>
    /// Builds GUI_FACTION_TARGETING_&lt;Role&gt;, adds _INSTEAD for a target change, then
    /// role-specific suffixes. Examples: Role 57 with a change and Info 2 gives
    /// GUI_FACTION_TARGETING_57_INSTEAD_ATTACK; Role 56 with a new secondary target gives
    /// GUI_FACTION_TARGETING_56_VICTIM; Role 59 with a changed secondary gives
    /// GUI_FACTION_TARGETING_59_INSTEAD_ADDITIONAL.
    /// </summary>
    private string GetFactionTargetKey(FactionTargetInfo info, bool isTargetChange, bool isSecondary)
    {
        string key = ("GUI_FACTION_TARGETING_" + info.Role) + ((isTargetChange) ? "_INSTEAD" : "");

        #region Veteran Additional Feedback

        // This suffix is added only for secondary targets; primary targeting keeps the base key.
        if (info.Role == 56 && isSecondary)
        {
            key += "_VICTIM";
        }

        #endregion Veteran Additional Feedback

        #region Werewolf Attack Info

        // Info values other than 1, 2 and 3 add no suffix, leaving the base or _INSTEAD key.
        if (info.Role == 57)
        {
            switch (info.Info)
            {
                case 1: //Heal info
                    key += "_HEAL";
                    break;

                case 2: //Attack info
                    key += "_ATTACK";
                    break;

                case 3: //Investigate info
                    key += "_INVESTIGATE";
                    break;

                default:
                    break;
            }
        }

        #endregion Werewolf Attack Info

        #region Bus Driver Extra Info

        if (info.Role == 59 && isSecondary)
        {
            key += "_ADDITIONAL";
        }

        #endregion Bus Driver Extra Info

        return key;
    }

    /// <summary>
    /// isGhoul equal to 1 always gives GUI_ACTION_VERB_100. Otherwise zombieId 0 or above gives
    /// GUI_ACTION_VERB_&lt;zombieId&gt;, and anything lower gives the plain GUI_ACTION_VERB.
    /// Example: (0, 4) gives GUI_ACTION_VERB_4, while (1, 4) gives GUI_ACTION_VERB_100.
    /// </summary>
    private string GetFactionTargetActionVerb(int isGhoul, int zombieId)
    {
        string actionVerb;

        if (isGhoul == 1)
        {
            actionVerb = l10n("GUI_ACTION_VERB_100");
        }
        else
        {
            if (zombieId > -1)
            {
                actionVerb = l10n("GUI_ACTION_VERB_" + zombieId);
            }
            else
            {
                actionVerb = l10n("GUI_ACTION_VERB");
            }
        }

        return actionVerb;
    }

    /// <summary>
    /// TargetBehavior picks the template and how the placeholders are filled. %name1% is always the
    /// acting faction member and %name2% the target or the visitors label. The message goes to both
    /// views with the default style.
    /// </summary>
    private void HandleOnFactionTargeting(FactionTargetInfo targetInfo)
    {
        string message = "";

        //Position of faction member
        string f1 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Position);
        string f2 = "";

        #region Switch for fellow faction members' targeting behavior

        // Cases 3, 6, 8 and 10 pass isTargetChange = true, and cases 4, 6, 9 and 10 pass
        // isSecondary = true. These flags pick the _INSTEAD and secondary suffixes in
        // GetFactionTargetKey.
        switch (targetInfo.TargetBehavior)
        {
            case 1: //Target was Selected

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                message = l10n(GetFactionTargetKey(targetInfo, false, false)).Replace("%name1%", f1).Replace("%name2%", f2);

                break;

            case 3: //Target was Changed

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                message = l10n(GetFactionTargetKey(targetInfo, true, false)).Replace("%name1%", f1).Replace("%name2%", f2);

                break;

            case 4: //Secondary target was selected

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                message = l10n(GetFactionTargetKey(targetInfo, false, true)).Replace("%name1%", f1).Replace("%name2%", f2);


                break;

            // Behaviors 2 and 5 share one fixed changed-mind string that names only the actor,
            // bypassing GetFactionTargetKey.
            case 2:
            case 5: //Target is cleared (changed mind)

                message = l10n("GUI_FACTION_TARGETING_CHANGED_MIND").Replace("%name%", f1);
                break;

            case 6: //Secondary target was changed.

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                message = l10n(GetFactionTargetKey(targetInfo, true, true)).Replace("%name1%", f1).Replace("%name2%", f2);

                break;

            case 7: //Visitors were targeted

                // Cases 7 and 8 put the localized visitors label in %name2% in place of a player
                // name, using the primary key without or with _INSTEAD.
                f2 = l10n("GUI_FACTION_TARGETING_VISITORS");

                message = l10n(GetFactionTargetKey(targetInfo, false, false)).Replace("%name1%", f1).Replace("%name2%", f2);

                break;

            case 8: //Visitors were targeted instead

                f2 = l10n("GUI_FACTION_TARGETING_VISITORS");

                message = l10n(GetFactionTargetKey(targetInfo, true, false)).Replace("%name1%", f1).Replace("%name2%", f2);
                break;

            case 9: //Secondary monster target was selected

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                // Info is used twice here: 1 picks the ghoul word for %monstertype% and is passed
                // as isGhoul, while AdditionalInfo is passed as zombieId. The verb is lowercased
                // before going into %actiontype%.
                message = l10n(GetFactionTargetKey(targetInfo, false, true)).Replace("%name1%", f1).Replace("%name2%", f2).Replace("%monstertype%", targetInfo.Info == 1 ? l10n("GUI_GHOUL") : l10n("GUI_ZOMBIE")).Replace("%actiontype%", GetFactionTargetActionVerb(targetInfo.Info, targetInfo.AdditionalInfo).ToLower());

                break;

            case 10: //Secondary monster target was changed

                f2 = GetPlayerNameMarkupWithPlayerPositionSpriteTag(targetInfo.Target);

                message = l10n(GetFactionTargetKey(targetInfo, true, true)).Replace("%name1%", f1).Replace("%name2%", f2).Replace("%monstertype%", targetInfo.Info == 1 ? l10n("GUI_GHOUL") : l10n("GUI_ZOMBIE")).Replace("%actiontype%", GetFactionTargetActionVerb(targetInfo.Info, targetInfo.AdditionalInfo).ToLower());

                Debug.LogFormat("Case 10: Monster Type({0}) | Zombie ID({1})", targetInfo.Info, targetInfo.AdditionalInfo);

                break;

            case 11: //Ghoul target

                // Cases 11 and 12 use fixed ghoul keys that name only the actor, not a target.
                message = l10n("GUI_FACTION_TARGETING_59_GHOUL").Replace("%name%", f1);
                break;

            case 12: //Ghoul target changed

                message = l10n("GUI_FACTION_TARGETING_59_INSTEAD_GHOUL").Replace("%name%", f1);
                break;

            default:
                break;
        }

            #endregion

        // No style argument is passed, so these lines use AddMessage's default style rather than a
        // key-derived one.
        chatBox.AddMessage(message);
        chatLog.AddMessage(message);
    }

    /// <summary>
    /// Queued so the medium notice appears at the next night start, after chatBox is cleared.
    /// </summary>
    private void HandleOnMediumIsTalkingToUs()
    {

        string resourceStringKey = "GUI_MEDIUM_IS_TALKING_TO_YOU";
        ChatMessage chatMessageMediumIsTalkingToUs = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageMediumIsTalkingToUs);
        queuedNightChatLogMessages_.Add(chatMessageMediumIsTalkingToUs);
    }

    /// <summary>
    /// Queued like the notice above, for the other side of the medium conversation.
    /// </summary>
    private void HandleOnMediumCommunicating()
    {

        string resourceStringKey = "GUI_YOU_ARE_TALKING_TO_THE_LIVING";
        ChatMessage chatMessageMediumCommunicating = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageMediumCommunicating);
        queuedNightChatLogMessages_.Add(chatMessageMediumCommunicating);

    }

    private void HandleOnTellJanitorTargetsRole(int roleId)
    {
        string resourceStringKey = "GUI_JANITOR_KNOWS_ROLE_X";

        // roleId must be a key in the rules' Roles collection, since the lookup is not guarded.
        var role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[roleId];

        string message = l10n(resourceStringKey).Replace("%role%", GetRoleNameMarkup(role));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Writes two fixed lines, WILL1 then WILL2, to both views in that order.
    /// </summary>
    private void HandleOnTellJanitorTargetsWill(int position, string willText)
    {
        string resourceStringKey = "GUI_JANITOR_KNOWS_WILL1";


        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

        resourceStringKey = "GUI_JANITOR_KNOWS_WILL2";

        message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Zero winners uses the draw string, one winner the singular string, and more winners the
    /// plural string with comma-joined names. Example: winners A, B and C give "A, B, C". Raw names
    /// are used, without markup.
    /// </summary>
    private void HandleOnGameOver(int winningFaction, List<Player> winners)
    {
        string message = "";
        string resourceStringKey = "";

        if (winners.Count == 0)
        {
            // Everyone died
            resourceStringKey = "GUI_SOMEONE_HAS_WON_DRAW";
            message = l10n(resourceStringKey);
        }
        else if (winners.Count == 1)
        {
            // One winner
            resourceStringKey = "GUI_XHAS_WON_SINGULAR";
            message = l10n(resourceStringKey).Replace("%name%", winners[0].Name);
        }
        else
        {
            // Projects the winners to their names in list order before joining them.
            string[] names = winners.ConvertAll<string>(delegate (Player input)
            {
                return input.Name;
            }).ToArray();
            var namesString = string.Join(", ", names);

            resourceStringKey = "GUI_XHAS_WON_PLURAL";
            message = l10n(resourceStringKey).Replace("%names%", namesString);
        }

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Fixed promotion notice to both views; it takes no arguments.
    /// </summary>
    private void HandleOnMafiosoPromoted()
    {
        string resourceStringKey = "GUI_PROMOTED_TO_21";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnMafiaPromoted()
    {
        string resourceStringKey = "GUI_PROMOTED_TO_23";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnExecutionerConverted()
    {
        string resourceStringKey = "GUI_EXECUTIONER_CONVERTED_TO_27";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Names the jailed player, then queues the line for the next night start rather than showing
    /// it now.
    /// </summary>
    private void HandleOnMafiaWasJailed(int position)
    {
        string resourceStringKey = "GUI_XWAS_HAULED_OFF_TO_JAIL";
        ChatMessage chatMessageMafiaJailed = new ChatMessage(l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position)), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

        queuedNightChatBoxMessages_.Add(chatMessageMafiaJailed);
        queuedNightChatLogMessages_.Add(chatMessageMafiaJailed);
    }

    /// <summary>
    /// The key suffix is the reason code as given, so reason 3 reads GUI_INVALID_NAME_MESSAGE3.
    /// </summary>
    private void HandleOnInvalidName(int reason)
    {
        string resourceStringKey = "GUI_INVALID_NAME_MESSAGE" + reason;
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Does nothing at once; the coroutine decides after its wait whether to queue the notice.
    /// </summary>
    private void HandleOnVigilanteKilledTown()
    {
        StartCoroutine(DelayCheckForVigilanteKilledTown());
    }

    private IEnumerator DelayCheckForVigilanteKilledTown()
    {
        // The fixed 20 s wait comes first; then the notice is queued for the next night start, not
        // shown immediately.
        yield return new WaitForSeconds(20.0f);

        // Checked after the wait, so nothing is queued if the game state or local player is gone,
        // or if the local player is dead by then.
        if (ActiveGameState != null && ActiveGameState.Me != null)
        {
            if (ActiveGameState.Me.IsAlive)
            {
                string resourceStringKey = "GUI_VIGILANTE_KILLED_TOWN";
                ChatMessage chatMessageVigilanteKilledTown = new ChatMessage(l10n(resourceStringKey), chatBox.ChatStyles[l10nStyle(resourceStringKey)]);

                if (queuedNightChatBoxMessages_ != null)
                {
                    queuedNightChatBoxMessages_.Add(chatMessageVigilanteKilledTown);
                }

                if (queuedNightChatLogMessages_ != null)
                {
                    queuedNightChatLogMessages_.Add(chatMessageVigilanteKilledTown);
                }
            }
        }
    }

    /// <summary>
    /// Announces who is whispering to whom. It is hidden only when the sender is ignored; the
    /// recipient's ignore status is not checked.
    /// </summary>
    private void HandleOnNotifyUsersOfPrivateMessage(int fromPosition, int toPosition)
    {

        //Is the user private messaging ignored?
        if (!ActiveGameState.Players[fromPosition].Ignored)
        {
            string resourceStringKey = "GUI_XIS_WHISPERING_TO_Y";
            string message = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(fromPosition)).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(toPosition));

            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    /// <summary>
    /// Local echo of a sent whisper: the localized prefix naming the recipient, a space, then the
    /// raw text, with the whisper sound.
    /// </summary>
    private void HandleOnPrivateMessageSent(int position, string message)
    {
        string resourceStringKey = "GUI_PRIVATE_MESSAGE_TO_X";
        string chatBoxMessage = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position)) + " " + message;

        chatBox.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));
        chatLog.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));

        PlaySound("Sound/Game/WhisperSound");
    }

    private void HandleOnPrivateMessageReceived(int position, string message)
    {
        //Are you the user sending to yourself or ignored?
        if (!(position == ActiveGameState.Me.Position || ActiveGameState.Players[position].Ignored))
        {
            string resourceStringKey = "GUI_PRIVATE_MESSAGE_FROM_X";
            string chatBoxMessage = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position)) + " " + message;

            chatBox.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));
            chatLog.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));

            PlaySound("Sound/Game/WhisperSound");
        }
    }

    /// <summary>
    /// Shows a whisper between two other players with no ignore check on either one, and always
    /// plays the whisper sound.
    /// </summary>
    private void HandleOnPrivateMessageCommunicated(int fromPosition, int toPosition, string message)
    {
        string resourceStringKey = "GUI_PRIVATE_MESSAGE_FROM_XTO_Y";
        string chatBoxMessage = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(fromPosition)).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(toPosition)) + " " + message;
        chatBox.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));
        chatLog.AddMessage(chatBoxMessage, l10nStyle(resourceStringKey));

        PlaySound("Sound/Game/WhisperSound");
    }

    private void HandleOnSpyNightAbilityMessage(int type, int position)
    {
        // The key suffix is the type value, and %name% is the player at position.
        string resourceStringKey = "GUI_SPY_NIGHT_ABILITY_MESSAGE_" + type;

        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnOneDayBeforeStalemate()
    {
        string resourceStringKey = "GUI_ONE_DAY_BEFORE_STALEMATE";

        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// The text is shown as given, in the "system" style and in chatBox only.
    /// </summary>
    private void HandleOnIdentify(string message)
    {
        chatBox.AddMessage(message, "system");
    }

    /// <summary>
    /// Writes two fixed lines, PROMOTED1 then PROMOTED2, to both views.
    /// </summary>
    private void HandleOnVampireHunterPromoted()
    {
        string resourceStringKey = "GUI_VAMPIRE_HUNTER_PROMOTED1";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

        resourceStringKey = "GUI_VAMPIRE_HUNTER_PROMOTED2";
        message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnVampireVisited(int position)
    {
        string resourceStringKey = "GUI_VAMPIRE_VISITED_MESSAGE2";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnTrackerNightAbility(int position)
    {
        string resourceStringKey = "GUI_ROLE_47_FEEDBACK1";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleServerOnAmbusherNightAbility(int position)
    {
        string resourceStringKey = "GUI_ROLE_51_NOTIFICATION";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleServerOnGuardianAngelProtection(int position)
    {
        string resourceStringKey = "GUI_ROLE_54_PROTECTION";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Having the book gives the owned string. Otherwise, 1 night gives the singular string and
    /// more than 1 the plural, both with %number%. Example: (false, 2) gives
    /// GUI_XNIGHTS_UNTIL_NECRONOMICON with 2. With false and 0 or less, nothing is written.
    /// </summary>
    private void HandleServerOnHasNecronomicon(bool hasNecronomicon, int nightsUntilNecronomicon)
    {

        string message = "";
        string resourceStringKey = "";

        if (hasNecronomicon)
        {
            resourceStringKey = "GUI_COVEN_HAS_NECRONOMICON";
            message = l10n(resourceStringKey);
        }
        else if (nightsUntilNecronomicon == 1)
        {
            resourceStringKey = "GUI_XNIGHT_UNTIL_NECRONOMICON";
            message = l10n(resourceStringKey).Replace("%number%", nightsUntilNecronomicon.ToString());
        }
        else if (nightsUntilNecronomicon > 1)
        {
            resourceStringKey = "GUI_XNIGHTS_UNTIL_NECRONOMICON";
            message = l10n(resourceStringKey).Replace("%number%", nightsUntilNecronomicon.ToString());
        }

        if (!string.IsNullOrEmpty(message))
        {
            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    /// <summary>
    /// Exactly three positions use FEEDBACK1 with three names, and exactly two use FEEDBACK2 with
    /// two names. Any other count writes nothing.
    /// </summary>
    private void HandleOnPsychicNightAbility(List<int> positions)
    {
        string message = "";
        string resourceStringKey = "";

        if (positions.Count == 3)
        {
            resourceStringKey = "GUI_ROLE_49_FEEDBACK1";
            message = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(positions[0])).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(positions[1])).Replace("%name3%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(positions[2]));
        }
        else if (positions.Count == 2)
        {
            resourceStringKey = "GUI_ROLE_49_FEEDBACK2";
            message = l10n(resourceStringKey).Replace("%name1%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(positions[0])).Replace("%name2%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(positions[1]));
        }

        if (!string.IsNullOrEmpty(message))
        {
            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    private void HandleOnTrapperNightAbility(int roleId)
    {
        // roleId must exist in the rules' Roles collection.
        var role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[roleId];

        string resourceStringKey = "GUI_ROLE_48_FEEDBACK1";
        // The role name goes in as plain text, not through GetRoleNameMarkup, so it has no color
        // or bold.
        string message = l10n(resourceStringKey).Replace("%role%", role.Name);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnPestilenceConversion()
    {
        string resourceStringKey = "GUI_ROLE_52_FEEDBACK1";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnJuggernautKills(int kills)
    {
        // Counts below 5 map to GUI_ROLE_53_FEEDBACK<kills>, so 2 reads FEEDBACK2. Counts of 5 or
        // more write nothing.
        if (kills < 5)
        {
            string resourceStringKey = "GUI_ROLE_53_FEEDBACK" + kills;
            string message = l10n(resourceStringKey);

            chatBox.AddMessage(message, l10nStyle(resourceStringKey));
            chatLog.AddMessage(message, l10nStyle(resourceStringKey));
        }
    }

    private void HandleOnCovenGotNecronomicon(int position)
    {
        string resourceStringKey = "GUI_HAS_NECRONOMICON";

        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Writes two lines in order: first naming the player who lost the book, then the one who
    /// gained it.
    /// </summary>
    private void HandleServerOnNecronomiconChangedHands(int lostPosition, int gainPosition)
    {
        string resourceStringKey = "GUI_HAS_NECRONOMICON2";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(lostPosition));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));

        resourceStringKey = "GUI_HAS_NECRONOMICON3";
        message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(gainPosition));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnGuardianAngelPromoted()
    {
        string resourceStringKey = "GUI_GUARDIAN_ANGEL_CONVERTED_TO_29";
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnVIPTarget(int position)
    {
        string resourceStringKey = "";
        string message = "";

        // When the target is the local player, the message has no name; otherwise it names the
        // target.
        if (ActiveGameState.Me.Position == position)
        {
            resourceStringKey = "GUI_WE_ARE_VIP";
            message = l10n(resourceStringKey);
        }
        else 
        {
            resourceStringKey = "GUI_VIPTARGET";
            // The target's name is blue and bold with an always-present sprite, instead of
            // PlayerNameColor; HandleOnLoverTarget and HandleOnRivalTarget format names the same
            // way.
            message = l10n(resourceStringKey).Replace("%name%", StringUtils.GetPlayerSpriteTag(position) + string.Format("<color=blue>{0}</color>", GetPlayerNameBold(position)));

        }

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnLoverTarget(int position)
    {
        string resourceStringKey = "GUI_LOVER_TARGET";
        string message = l10n(resourceStringKey).Replace("%name%", StringUtils.GetPlayerSpriteTag(position) + string.Format("<color=blue>{0}</color>", GetPlayerNameBold(position)));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnRivalTarget(int position)
    {
        string resourceStringKey = "GUI_RIVAL_TARGET";
        string message = l10n(resourceStringKey).Replace("%name%", StringUtils.GetPlayerSpriteTag(position) + string.Format("<color=blue>{0}</color>", GetPlayerNameBold(position)));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnPlagueSpread(int position)
    {
        string resourceStringKey = "GUI_PLAGUED_TARGET";
        string message = l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position));

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    private void HandleOnPirateDuelOutcome(PirateDuelAttack attack, PirateDuelDefense defense)
    {
        // The key is built from D when the local player has the RecentlyDueled tag, otherwise A,
        // followed by the integer values of attack and defense. Example: tag set, attack 2 and
        // defense 1 give GUI_PIRATE_DUEL_RESULTS_D21.
        var duelState = ActiveGameState.Me.Tags.IsSet(PlayerTag.RecentlyDueled) ? "D" : "A";
        string resourceStringKey = string.Format("GUI_PIRATE_DUEL_RESULTS_{0}{1}{2}", duelState, (int)attack, (int)defense);
        string message = l10n(resourceStringKey);

        chatBox.AddMessage(message, l10nStyle(resourceStringKey));
        chatLog.AddMessage(message, l10nStyle(resourceStringKey));
    }

    /// <summary>
    /// Targeting oneself only prints a refusal. For any other position within range, the Ignored
    /// flag is updated, which HandleOnChatMessage, HandleOnNotifyUsersOfPrivateMessage and
    /// HandleOnPrivateMessageReceived read, and a confirmation is printed. Out-of-range positions
    /// do nothing. All output goes to chatBox only.
    /// </summary>
    private void HandleOnIgnoreStatusChanged(int position, bool isIgnored)
    {
        if (position == ActiveGameState.Me.Position)
        {
            if (isIgnored)
            {
                chatBox.AddMessage(l10n("GUI_CANNOT_IGNORE_SELF"));
            }
            else
            {
                chatBox.AddMessage(l10n("GUI_CANNOT_UNIGNORE_SELF"));
            }
        }
        else
        {
            // The bounds check keeps a bad position from indexing Players; such an event is
            // dropped with no message.
            if (position >= 0 && position < ActiveGameState.Players.Count)
            {
                ActiveGameState.Players[position].Ignored = isIgnored;

                string resourceStringKey = "";

                if (isIgnored)
                {
                    resourceStringKey = "GUI_XHAS_BEEN_IGNORED";

                    chatBox.AddMessage(l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position)), l10nStyle(resourceStringKey));
                }
                else
                {
                    resourceStringKey = "GUI_XHAS_BEEN_UNIGNORED";

                    chatBox.AddMessage(l10n(resourceStringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTag(position)), l10nStyle(resourceStringKey));
                }
            }
        }
    }

    /// <summary>
    /// Handles a whisper command typed by the local player. While blackmailed, it is refused;
    /// whispering to oneself is refused; otherwise the trimmed text is sent. Text that is blank
    /// after trimming is dropped without any message.
    /// </summary>
    private void HandleOnUserWhispered(int position, string message)
    {
        if (ActiveGameState.Me.Tags.IsSet(PlayerTag.Blackmailed))
        {
            string resourceStringKey = "GUI_BLACKMAILED_MESSAGING_DISALLOWED";
            string messageFormatted = l10n(resourceStringKey);
            chatBox.AddMessage(messageFormatted, l10nStyle(resourceStringKey));
        }
        else
        {
            if (ActiveGameState.Me.Position != position)
            {
                if (!string.IsNullOrEmpty(message.Trim()))
                {
                    GlobalServiceLocator.ChatService.SendWhisper(position, message.Trim());
                }
            }
            else
            {
                string resourceStringKey = "GUI_CANNOT_WHISPER_SELF";
                string messageFormatted = l10n(resourceStringKey);
                chatBox.AddMessage(messageFormatted, l10nStyle(resourceStringKey));
            }
        }
    }

    /// <summary>
    /// Any bad command prints the same five help lines to chatBox, in fixed order.
    /// </summary>
    private void HandleOnInvalidChatCommand(string command)
    {
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_HELP"), l10nStyle("GUI_GAME_CHAT_HELP"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_CMD"), l10nStyle("GUI_GAME_CHAT_CMD"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_WHISPER"), l10nStyle("GUI_GAME_CHAT_WHISPER"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_IGNORE"), l10nStyle("GUI_GAME_CHAT_IGNORE"));
        chatBox.AddMessage(l10n("GUI_GAME_CHAT_UNIGNORE"), l10nStyle("GUI_GAME_CHAT_UNIGNORE"));
    }

    /// <summary>
    /// The result code picks GUI_TAUNT_RESULT_MESSAGE&lt;result&gt;. Every result other than 1 also
    /// plays the error sound.
    /// </summary>
    private void HandleOnTauntResult(int position, int subTarget, int tauntId, int result)
    {
        string resourceStringKey = string.Format("GUI_TAUNT_RESULT_MESSAGE{0}", result);
        chatBox.AddMessage(l10n(resourceStringKey), l10nStyle(resourceStringKey));

        if (result != 1)
        {
            PlaySound("Sound/Common/Error");
        }
    }

    /// <summary>
    /// Checks run in order: empty text is ignored; in the lobby before a name is chosen, an error
    /// sound and prompt stop it; whitespace-only text is dropped; a blackmailed player outside
    /// Defense is stopped unless the text starts with "/"; otherwise the trimmed text is sent.
    /// </summary>
    private void HandleOnChatInput(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            // Applies only during Lobby; after that, userHasChosenName_ no longer matters.
            if (ActiveGameState.CurrentPhase == GameState.Phase.Lobby)
            {
                if (!userHasChosenName_)
                {
                    //Play error sound
                    PlaySound("Sound/Common/Error");
                    string resourceStringKey = "GUI_CHAT_CHOOSE_NAME";
                    chatBox.AddMessage(l10n(resourceStringKey), l10nStyle(resourceStringKey));

                    return;
                }
            }

            if (!string.IsNullOrEmpty(text.Trim()))
            {
                if (ActiveGameState.Me != null)
                {
                    // During the Defense phase even a blackmailed player's text goes through.
                    if (ActiveGameState.Me.Tags.IsSet(PlayerTag.Blackmailed) && ActiveGameState.CurrentPhase != GameState.Phase.Defense)
                    {
                        // Tested on the untrimmed text, so " /cmd" with a leading space counts as
                        // ordinary chat and is blocked.
                        if (!text.StartsWith("/", System.StringComparison.InvariantCulture))//User is not trying to use a chat command to talk with mods.
                        {
                            string message = l10n("GUI_CHAT_YOU_ARE_BLACKMAILED");
                            chatBox.AddMessage(message);
                            chatLog.AddMessage(message);
                            return;
                        }
                    }
                }

                // Only the trimmed text is sent; the blackmail check above is skipped when Me is
                // null.
                GlobalServiceLocator.ChatService.SendMessage(text.Trim());
            }
        }
    }

    /// <summary>
    /// position must index ActiveGameState.Players; the raw name is wrapped in bold tags.
    /// </summary>
    private string GetPlayerNameBold(int position)
    {
        return string.Format("<b>{0}</b>", ActiveGameState.Players[position].Name);
    }

    /// <summary>
    /// The sprite tag may come back empty when that feature is off, leaving just the bold name.
    /// </summary>
    private string GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(int position)
    {
        string spriteTagString = StringUtils.GetPlayerSpriteTagIfEnabled(position);
        return spriteTagString + GetPlayerNameBold(position);
    }

    private string GetPlayerNameMarkup(int position)
    {
        // The name is bold and colored with PlayerNameColor, written as #RRGGBB.
        return string.Format("<color=#{0}><b>{1}</b></color>", ColorUtility.ToHtmlStringRGB(PlayerNameColor), ActiveGameState.Players[position].Name);
    }

    private string GetPlayerNameMarkupWithPlayerPositionSpriteTag(int position)
    {
        // Unlike the IfEnabled variant, this always prefixes the position sprite tag.
        string spriteTagString = StringUtils.GetPlayerSpriteTag(position);
        return spriteTagString + GetPlayerNameMarkup(position);
    }

    private string GetRoleNameMarkup(Role role)
    {
        // Uses the role's own color and bold name, for the janitor and amnesiac notices.
        return string.Format("<color=#{0}><b>{1}</b></color>", ColorUtility.ToHtmlStringRGB(role.Color), role.Name);
    }

    // Remove all listeners
    void OnDestroy()
    {
        // Only GameService is null-checked, but the ChatService removals run inside the same
        // block. The chatBox input handler is not removed in this method.
        if (GlobalServiceLocator.GameService != null)
        {
            GlobalServiceLocator.GameService.OnUserLeftGame -= HandleOnUserLeftGame;
            GlobalServiceLocator.GameService.OnUserDisconnected -= HandleOnUserDisconnected;
            GlobalServiceLocator.ChatService.OnMessageReceived -= HandleOnChatMessage;
            GlobalServiceLocator.ChatService.OnDoNotSpam -= HandleOnDoNotSpam;
            GlobalServiceLocator.GameService.OnStringTableMessage -= HandleOnStringTableMessage;
            GlobalServiceLocator.GameService.OnUserChosenName -= HandleOnUserChosenName;
            GlobalServiceLocator.GameService.OnFullMoonNight -= HandleOnFullMoonNight;
            GlobalServiceLocator.GameService.OnUserVoted -= HandleOnUserVoted;
            GlobalServiceLocator.GameService.OnUserChangedVote -= HandleOnUserChangedVote;
            GlobalServiceLocator.GameService.OnUserCanceledVote -= HandleOnUserCanceledVote;
            GlobalServiceLocator.GameService.OnTellJudgmentVotes -= HandleOnTellJudgementVotes;
            GlobalServiceLocator.GameService.OnGuilty -= HandleOnGuilty;
            GlobalServiceLocator.GameService.OnInnocent -= HandleOnInnocent;
            GlobalServiceLocator.GameService.OnPlayerDied -= HandleServerOnPlayerDied;
            GlobalServiceLocator.GameService.OnFirstDayTransition -= HandleServerOnFirstDayTransition;
            GlobalServiceLocator.GameService.OnNight -= HandleServerOnNightStart;
            GlobalServiceLocator.GameService.OnDay -= HandleServerOnDayStart;
            GlobalServiceLocator.GameService.OnDayTransition -= HandlerServerOnDayTransition;
            GlobalServiceLocator.GameService.OnVoting -= HandleServerOnVoting;
            GlobalServiceLocator.GameService.OnLookoutNightAbilityMessage -= HandleServerOnLookoutNightAbilityMessage;
            GlobalServiceLocator.GameService.OnUserDied -= HandleOnUserDied;
            GlobalServiceLocator.GameService.OnBroughtBackToLife -= HandleOnBroughtBackToLife;
            GlobalServiceLocator.GameService.OnBeingJailed -= HandleOnBeingJailed;
            GlobalServiceLocator.GameService.OnJailedTarget -= HandleOnJailedTarget;
            GlobalServiceLocator.GameService.OnJudgementVoted -= HandleOnJudgementVoted;
            GlobalServiceLocator.GameService.OnChangedJudgementVote -= HandleOnChangedJudgementVote;
            GlobalServiceLocator.GameService.OnCanceledJudgementVote -= HandleOnCancelJudgementVote;
            GlobalServiceLocator.GameService.OnExecutionerCompletedGoal -= HandleOnExecutionerCompletedGoal;
            GlobalServiceLocator.GameService.OnJesterCompletedGoal -= HandleOnJesterCompletedGoal;
            GlobalServiceLocator.GameService.OnMayorRevealed -= HandleOnMayorRevealed;
            GlobalServiceLocator.GameService.OnFactionTargeting -= HandleOnFactionTargeting;
            GlobalServiceLocator.GameService.OnTellJanitorTargetsRole -= HandleOnTellJanitorTargetsRole;
            GlobalServiceLocator.GameService.OnTellJanitorTargetsWill -= HandleOnTellJanitorTargetsWill;
            GlobalServiceLocator.GameService.OnGameOver -= HandleOnGameOver;
            GlobalServiceLocator.GameService.OnMafiosoPromoted -= HandleOnMafiosoPromoted;
            GlobalServiceLocator.GameService.OnMafiaPromoted -= HandleOnMafiaPromoted;
            GlobalServiceLocator.GameService.OnExecutionerConverted -= HandleOnExecutionerConverted;
            GlobalServiceLocator.GameService.OnMafiaWasJailed -= HandleOnMafiaWasJailed;
            GlobalServiceLocator.GameService.OnInvalidName -= HandleOnInvalidName;
            GlobalServiceLocator.GameService.OnVigilanteKilledTown -= HandleOnVigilanteKilledTown;
            GlobalServiceLocator.GameService.OnNotifyUsersOfPrivateMessage -= HandleOnNotifyUsersOfPrivateMessage;
            GlobalServiceLocator.GameService.OnPrivateMessageSent -= HandleOnPrivateMessageSent;
            GlobalServiceLocator.GameService.OnPrivateMessageReceived -= HandleOnPrivateMessageReceived;
            GlobalServiceLocator.GameService.OnPrivateMessageCommunicated -= HandleOnPrivateMessageCommunicated;
            GlobalServiceLocator.GameService.OnMediumIsTalkingToUs -= HandleOnMediumIsTalkingToUs;
            GlobalServiceLocator.GameService.OnMediumCommunicating -= HandleOnMediumCommunicating;

            GlobalServiceLocator.GameService.OnSpyNightAbilityMessage -= HandleOnSpyNightAbilityMessage;
            GlobalServiceLocator.GameService.OnOneDayBeforeStalemate -= HandleOnOneDayBeforeStalemate;
            GlobalServiceLocator.GameService.OnIdentify -= HandleOnIdentify;
            GlobalServiceLocator.GameService.OnVampireHunterPromoted -= HandleOnVampireHunterPromoted;
            GlobalServiceLocator.GameService.OnVampireVisited -= HandleOnVampireVisited;
            GlobalServiceLocator.GameService.OnTrackerNightAbility -= HandleOnTrackerNightAbility;
            GlobalServiceLocator.GameService.OnSpyNightInfo -= HandleServerOnSpyNightInfo;
            GlobalServiceLocator.GameService.OnAmbusherNightAbility -= HandleServerOnAmbusherNightAbility;
            GlobalServiceLocator.GameService.OnGuardianAngelProtection -= HandleServerOnGuardianAngelProtection;
            GlobalServiceLocator.GameService.OnHasNecronomicon -= HandleServerOnHasNecronomicon;
            GlobalServiceLocator.GameService.OnNecronomiconChangedHands -= HandleServerOnNecronomiconChangedHands;
            GlobalServiceLocator.GameService.OnPsychicNightAbility -= HandleOnPsychicNightAbility;
            GlobalServiceLocator.GameService.OnTrapperNightAbility -= HandleOnTrapperNightAbility;
            GlobalServiceLocator.GameService.OnPestilenceConversion -= HandleOnPestilenceConversion;
            GlobalServiceLocator.GameService.OnJuggernautKills -= HandleOnJuggernautKills;
            GlobalServiceLocator.GameService.OnCovenGotNecronomicon -= HandleOnCovenGotNecronomicon;
            GlobalServiceLocator.GameService.OnGuardianAngelPromoted -= HandleOnGuardianAngelPromoted;
            GlobalServiceLocator.GameService.OnVIPTarget -= HandleOnVIPTarget;
            GlobalServiceLocator.GameService.OnLoverTarget -= HandleOnLoverTarget;
            GlobalServiceLocator.GameService.OnRivalTarget -= HandleOnRivalTarget;
            GlobalServiceLocator.GameService.OnPlagueSpread -= HandleOnPlagueSpread;
            GlobalServiceLocator.GameService.OnTellTownAmnesiacChangedRole -= HandleOnTellTownAmnesiacChangedRole;
            GlobalServiceLocator.GameService.OnTrapperTrapReady -= HandleOnTrapperTrapReady;
            GlobalServiceLocator.GameService.OnPirateDuelOutcome -= HandleOnPirateDuelOutcome;
            GlobalServiceLocator.GameService.OnVampiresCanConvert -= HandleOnVampiresCanConvert;

            GlobalServiceLocator.ChatService.OnIgnoreStatusChanged -= HandleOnIgnoreStatusChanged;
            GlobalServiceLocator.ChatService.OnUserWhispered -= HandleOnUserWhispered;
            GlobalServiceLocator.GameService.OnTauntResult -= HandleOnTauntResult;
            GlobalServiceLocator.ChatService.OnInvalidChatCommand -= HandleOnInvalidChatCommand;

            Debug.Log("GameSceneChatListener listeners destroyed.");
        }
    }
}
