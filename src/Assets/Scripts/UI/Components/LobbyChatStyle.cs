/*
 * String style tags that the lobby chat code passes with each message to choose how it is shown.
 */
#region
#endregion

public class LobbyChatStyle {
    public const string Info = "info";
    public const string UserChat = "user";
    public const string ModeratorMessage = "moderator";
    public const string ErrorMessage = "error";
    public const string FeedbackMessage = "feedback";
}
