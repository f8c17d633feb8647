/// A bug report: what happened, to whom, and where.
public class Bug
{
    public DisconnectReason Reason;
    public string Username;
    public string Summary;
    public string Description;
    public string StackTrace;
}
