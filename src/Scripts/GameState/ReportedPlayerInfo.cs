/// <summary>
/// Describes one player report; names start empty and Position starts at -1 until filled.
/// </summary>
public class ReportedPlayerInfo
{
	public int Reason;

	public string Description;

	public string AccountName;

	public string PlayerName;

	public int Position;

	public ReportedPlayerInfo()
	{
		AccountName = string.Empty;
		PlayerName = string.Empty;
		Position = -1;
	}
}
