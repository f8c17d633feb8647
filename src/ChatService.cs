/*
 * Sits between the chat UI and the network. Outgoing text is either handled as a slash command or
 * sent to the server as a global chat or party message. Incoming server chat, moderator, system
 * and anti-spam messages are passed on as events of the IChatService base. The constructor
 * registers the four server callbacks and builds the slash-command table, so both exist before any
 * text is sent. Whisper, ignore, unignore and repick only raise events for listeners, while
 * /system looks up a named command and sends its numeric id with a payload.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Server;
using Client;
using BaseMessage = Server.BaseMessage;

/// <summary>
/// One /system entry: the numeric command id sent to the server, plus an optional fixed payload.
/// The payload is either one byte in Code or a string in Append, and SlashSystem prefers it, in
/// that order, over any text the user typed.
/// </summary>
public struct SystemCommand
{
    public int CommandId;
    public int? Code;
    public string Append;
    
    public SystemCommand(int commandId, int? code = null, string append = null)
    {
        CommandId = commandId;
        Code = code;
        Append = append;
    }
}

public class ChatService : IChatService
{
    private INetworkService networkService_;
    /// <summary>
    /// Maps the first word after the slash to its handler. The handler gets the rest of the line,
    /// trimmed, and returns false when it can't use it, which ProcessMessage reports as an invalid
    /// command. Lookups are case-sensitive, so /W does not reach the whisper handler.
    /// </summary>
    private Dictionary<string, Func<string, bool>> slashCommands;
    /// <summary>
    /// Group 1 is the run of word characters after a slash and group 2 is everything after it, so
    /// "/w 3 hi" gives "w" and " 3 hi". The pattern is not anchored, so in "/ a /b" the match
    /// starts at the second slash and the name is "b".
    /// </summary>
    private Regex commandRegex = new Regex(@"\/(\w+)(.*)", RegexOptions.IgnoreCase);
    
    /// <summary>
    /// Keys are lowercase because SlashSystem lowercases the typed name before the lookup. Several
    /// names share an id and differ only in their fixed Append: id 32 takes "2" or "1", and id 38
    /// takes "2", "4", "8" or "16". toggleaccountfeature also uses 38 but takes its payload from
    /// the typed arguments.
    /// </summary>
    private Dictionary<string, SystemCommand> systemCommands = new Dictionary<string, SystemCommand>
    {
        {"message", new SystemCommand(1, null)},
        {"gamemessage", new SystemCommand(2, null)},
        {"ban", new SystemCommand(3, null)},
        {"identify", new SystemCommand(4, null)},
        {"restart", new SystemCommand(5, null)},
        {"cancelrestart", new SystemCommand(6, null)},
        {"grantpoints", new SystemCommand(7, null)},
        {"suspend", new SystemCommand(8, null)},
        {"reloadxml", new SystemCommand(9, null)},
        {"whisper", new SystemCommand(10, null)},
        {"unban", new SystemCommand(11, null)},
        {"accountinfo", new SystemCommand(12, null)},
        {"grantachievement", new SystemCommand(13, null)},
        {"devlogin", new SystemCommand(14, null)},
        {"requestpromotion", new SystemCommand(15, null)},
        {"resetaccount", new SystemCommand(16, 1)},
        {"grantcharacter", new SystemCommand(17, null)},
        {"grantbackground", new SystemCommand(18, null)},
        {"grantdeathanimation", new SystemCommand(19, null)},
        {"granthouse", new SystemCommand(20, null)},
        {"grantlobbyicon", new SystemCommand(21, null)},
        {"grantpack", new SystemCommand(22, null)},
        {"grantpet", new SystemCommand(23, null)},
        {"grantscroll", new SystemCommand(24, null)},
        {"resettutorialprogress", new SystemCommand(25, 1)},
        {"reloadpromotionxml", new SystemCommand(26, 1)},
        {"grantpromotion", new SystemCommand(27, null)},
        {"setrole", new SystemCommand(28, null)},
        {"grantaccountitem", new SystemCommand(29, null)},
        {"forcenamechange", new SystemCommand(30, null)},
        {"grantmerit", new SystemCommand(31, null)},
        {"doubleglobalfreecurrencymultiplier", new SystemCommand(32, null, "2")},
        {"resetglobalfreecurrencymultiplier", new SystemCommand(32, null, "1")},
        {"grantreferafriend", new SystemCommand(33, null)},
        {"reloadcaches", new SystemCommand(34, null)},
        {"resetcauldroncooldown", new SystemCommand(35, 1)},
        {"toggletestpurchases", new SystemCommand(36, null)},
        {"togglefreecoven", new SystemCommand(37, 1)},
        {"toggleaccountfeature", new SystemCommand(38, null)},
        {"toggleusercoven", new SystemCommand(38, null, "2")},
        {"toggleuserwebpremium", new SystemCommand(38, null, "4")},
        {"toggleusermobilepremium", new SystemCommand(38, null, "8")},
        {"toggleuserrestricted", new SystemCommand(38, null, "16")},
        {"unlinksteam", new SystemCommand(39, null)},
        {"unlinkcoven", new SystemCommand(40, null)},
        {"grantcoven", new SystemCommand(41, null)},
        {"grantwebpremium", new SystemCommand(42, null)},
        {"kickuser", new SystemCommand(43, null)},
        {"grantmobilepremium", new SystemCommand(44, null)},
        {"ipban", new SystemCommand(45, null)},
        {"grantunrestricted", new SystemCommand(46, null)},
    };
    
    public ChatService(INetworkService networkService)
    {
        networkService_ = networkService;
        
        // Register server<>client communication events
        networkService_.RegisterCallback(Server.MessageType.ChatBoxMessage, OnServerChatBoxMessage);
        networkService_.RegisterCallback(Server.MessageType.ModeratorMessage, OnServerModeratorMessage);
        networkService_.RegisterCallback(Server.MessageType.SystemMessage, OnServerSystemMessage);
        networkService_.RegisterCallback(Server.MessageType.DoNotSpam, OnServerDoNotSpam);

        slashCommands = new Dictionary<string, Func<string, bool>>
        {
            {"whisper", SlashWhisper},
            {"w", SlashWhisper},
            {"system", SlashSystem},
            {"ignore", SlashIgnore},
            {"unignore", SlashUnIgnore},
            {"repick", SlashRepick}
        };
    }
    
    /// <summary>
    /// Returns whether the text was a slash command at all, not whether it worked. Any text
    /// starting with "/" returns true, so callers never send it as chat. A failed match, an unknown
    /// name or a handler returning false raises OnInvalidChatCommand with the parsed name, which is
    /// "" when the regex found none. For example, "/foo x" raises with "foo", while "hi /w" does
    /// not start with a slash and returns false.
    /// </summary>
    private bool ProcessMessage(string text)
    {
        var consumed = false;
        var command = false;
        
        if(text.StartsWith("/", StringComparison.InvariantCulture))
        {
            var match = commandRegex.Match(text);
            var action = "";
            command = true;
            
            if (match.Success && match.Groups.Count > 1)
            {
                action = match.Groups[1].Value;
                
                if (slashCommands.ContainsKey(action))
                {
                    var args = "";
                    if (match.Groups.Count > 2)
                    {
                        args = match.Groups[2].Value.Trim();
                    }
                    // The handler's bool alone decides whether the command counts as valid;
                    // ignore, unignore and repick always return true.
                    consumed = slashCommands[action](args);
                }
            }
            
            if(!consumed)
            {
                RaiseOnInvalidChatCommand(action);
            }
        }
        return command;
    }

    /// <summary>
    /// Plain text goes out as a global chat message; slash text stays local and is handled by
    /// ProcessMessage.
    /// </summary>
    public override void SendMessage(string text)
    {
        if (!ProcessMessage(text))
        {
             var msg = new Client.Global.ChatMessage(text);
             networkService_.SendMessage(msg);
        }
    }

    /// <summary>
    /// Same routing as SendMessage, except plain text becomes a party message.
    /// </summary>
    public override void SendPartyMessage(string text)
    {
        if (!ProcessMessage(text))
        {
            var msg = new Client.Home.PartyMessage(text);
            networkService_.SendMessage(msg);
        }
    }

    /// <summary>
    /// Sends a command id and string payload directly, without the name table that /system uses.
    /// </summary>
    public override void SendSystemCommand(int command, string args)
    {
        var msg = new Client.Global.SystemCommandMessage(command, args);
        networkService_.SendMessage(msg);
    }
    
    /// <summary>
    /// Position is 0-based here, the same numbering SlashWhisper reports through OnUserWhispered
    /// after subtracting one from the typed seat.
    /// </summary>
    public override void SendWhisper(int position, string message)
    {
        var msg = new Client.Game.PrivateMessage(position, message);
        networkService_.SendMessage(msg);
    }

    protected void OnServerChatBoxMessage(BaseMessage msg)
    {
        // The explicit cast throws InvalidCastException if a message of another type reaches this
        // handler; the constructor registers it only for ChatBoxMessage.
        var message = (ChatBoxMessage) msg;
        RaiseOnMessageReceived(message.Position, message.Text, message.Source);
    }

    protected void OnServerModeratorMessage(BaseMessage msg)
    {
        var message = (ModeratorMessage) msg;
        RaiseOnModeratorMessageReceived(message.MessageInfo);
    }

    protected void OnServerSystemMessage(BaseMessage msg)
    {
        var message = (SystemMessage) msg;
        RaiseOnSystemMessageReceived(message.Message);
    }

    protected void OnServerDoNotSpam(BaseMessage msg)
    {
        var message = (DoNotSpamMessage) msg;
        RaiseOnDoNotSpam(message.SpamType);
    }

    /// <summary>
    /// Accepts a seat number or a player name, then the message. A number is a 1-based seat, so "3
    /// hi there" raises OnUserWhispered(2, "hi there"). "0 hi" gives -1 and fails without trying
    /// names, and a single word has no message, so it fails too. This handler only raises the event
    /// and sends nothing itself.
    /// </summary>
    protected bool SlashWhisper(string args)
    {
        string[] argv = args.Split(" ".ToCharArray(), 2);
        int toUserPosition = -1;
        string message = "";

        if (argv.Length == 2)
        {
            if(int.TryParse(argv[0], out toUserPosition))
            {
                toUserPosition -= 1; // 0-based
                message = argv[1];
                if (toUserPosition > -1)
                {
                    RaiseOnUserWhispered(toUserPosition, message);
                    return true;
                }
            }
            else
            {
                // Names may contain spaces, so the leading words are rejoined and tried from the
                // longest prefix down to the first word alone, always leaving at least one word
                // for the message. For example, "John Smith hello" tries "John Smith" and then
                // "John"; if "John Smith" matches, the message is "hello".
                string[] userSplit = args.Split(" ".ToCharArray());
                if (userSplit.Length > 1)
                {
                    //split the string by spaces and try to get a match for all possible username strings
                    int i = userSplit.Length - 1;
                    do
                    {
                        string tempUserName = userSplit[0];
                        for (int x = 1; x < i; x++)
                        {
                            tempUserName = tempUserName + " " + userSplit[x];
                        }
                        // GetPlayerPosition also accepts a seat number here and compares names
                        // ignoring case.
                        toUserPosition = GetPlayerPosition(tempUserName);
                        if (toUserPosition > -1)
                        {
                            //Find the first instance of the username, then the message will be anything after that
                            //in the case that they whispering someone their own name AND have a space in their name lol
                            int nameIndex = args.IndexOf(tempUserName, StringComparison.InvariantCultureIgnoreCase);
                            // The candidate is the leading words rejoined with the same single
                            // spaces. When args comes from ProcessMessage, it is found at index 0,
                            // and the message starts one character past its end, skipping the
                            // separating space.
                            if (nameIndex > -1)
                            {
                                int messageIndex = nameIndex + tempUserName.Length;
                                message = args.Substring(messageIndex + 1);
                                RaiseOnUserWhispered(toUserPosition, message);
                                return true;
                            }
                        }
                        i--;
                    } while (i > 0);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Looks up the lowercased first word and sends one SystemCommandMessage. The payload is the
    /// fixed Code byte if set, else the fixed Append string, else the rest of the line, else "". So
    /// "/system ban Someone" sends id 3 with "Someone", while "/system toggleusercoven abc" sends
    /// id 38 with "2" and drops "abc". An unknown name returns false, which ProcessMessage reports
    /// as invalid.
    /// </summary>
    protected bool SlashSystem(string slashArgs)
    {
        bool successfulCommand = false;
        string[] argv = slashArgs.Split(" ".ToCharArray(), 2);
        if (argv.Length > 0)
        {
            SystemCommand cmd;
            string cmdToCheck = argv[0].ToLower();
            if (systemCommands.ContainsKey(cmdToCheck))
            {
                cmd = systemCommands[cmdToCheck];
                if (cmd.Code.HasValue)
                {
                    // The code is sent as a one-element byte array; every Code in the table is 1.
                    byte code = (byte)cmd.Code.Value;
                    byte[] data = {code};
                    var msg = new Client.Global.SystemCommandMessage(cmd.CommandId, data);
                    networkService_.SendMessage(msg);
                }
                else if (!string.IsNullOrEmpty(cmd.Append))
                {
                    var msg = new Client.Global.SystemCommandMessage(cmd.CommandId, cmd.Append);
                    networkService_.SendMessage(msg);
                }
                else if (argv.Length > 1)
                {
                    var msg = new Client.Global.SystemCommandMessage(cmd.CommandId, argv[1]);
                    networkService_.SendMessage(msg);
                }
                else
                {
                    var msg = new Client.Global.SystemCommandMessage(cmd.CommandId, "");
                    networkService_.SendMessage(msg);
                }
                successfulCommand = true;
            }
        }
        return successfulCommand;
    }
    
    /// <summary>
    /// Always returns true, so a bad seat or name never counts as an invalid command; it simply
    /// raises nothing. Any exception from the lookup or from OnIgnoreStatusChanged listeners is
    /// swallowed.
    /// </summary>
    protected bool SlashIgnore(string slashArgs)
    {
        try
        {
            var position = GetPlayerPosition(slashArgs);
            if (position > -1)
            {
                RaiseOnIgnoreStatusChanged(position, true);
            }
        }
        catch (Exception)
        {
            // ignored
        }
        return true;
    }
    
    /// <summary>
    /// Mirror of SlashIgnore, raising the event with false.
    /// </summary>
    protected bool SlashUnIgnore(string slashArgs)
    {
        try
        {
            var position = GetPlayerPosition(slashArgs);
            if (position > -1)
            {
                RaiseOnIgnoreStatusChanged(position, false);
            }
        }
        catch (Exception)
        {
            // ignored
        }
        return true;
    }

    /// <summary>
    /// Text that parses as a number from 1 to 15 is a seat and becomes 0 to 14, so "3" gives 2.
    /// Other text, including out-of-range numbers such as "0" or "16", is compared
    /// case-insensitively with player names in the active game. A result of -1 means no match.
    /// Exceptions from the lookup are not caught here.
    /// </summary>
    private static int GetPlayerPosition(string slashArgs)
    {
        int position = -1;
        if (StringUtils.TryParseNullable(slashArgs).HasValue)
        {
            int chosenPosition = int.Parse(slashArgs) - 1; // make 0 based
            if (chosenPosition > -1 && chosenPosition < 15)
            {
                position = chosenPosition;
            }
        }
        if (position == -1)
        {
            var player = GlobalServiceLocator.GameService.ActiveGameState.Players.Find(f => f.Name.ToLower() == slashArgs.ToLower());
            if(player != null)
            {
                position = player.Position;
            }
        }
        return position;
    }
    
    /// <summary>
    /// Ignores the typed arguments and raises OnUserVotedRepick. Any exception thrown by listeners
    /// is swallowed, and the command always counts as valid.
    /// </summary>
    protected bool SlashRepick(string slashArgs)
    {
        try
        {
            RaiseOnUserVotedRepick();
        }
        catch (Exception)
        {
            // ignored
        }
        return true;
    }
}
