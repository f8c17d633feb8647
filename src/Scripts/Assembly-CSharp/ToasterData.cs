/// <summary>
/// Holds one toaster notice: its kind, an Id (account id, party id, or -1 for kicks), name, title
/// and content. All values are set once in the constructor and exposed through getter-only
/// properties. Instances compare by reference.
/// </summary>
public class ToasterData
{
	public enum ToasterDataType
	{
		FriendRequest,
		FriendChatMessage,
		PartyInvite,
		PartyKicked
	}

	private int m_id;

	private string m_name;

	private string m_title;

	private string m_content;

	private ToasterDataType m_toasterDataType;

	public int Id => m_id;

	public string Name => m_name;

	public string Title => m_title;

	public string Content => m_content;

	public ToasterDataType ToasterType => m_toasterDataType;

	public ToasterData(ToasterDataType toasterDataType, int id, string name, string title, string content)
	{
		m_toasterDataType = toasterDataType;
		m_id = id;
		m_name = name;
		m_title = title;
		m_content = content;
	}
}
