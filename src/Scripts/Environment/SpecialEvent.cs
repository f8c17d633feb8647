/// <summary>
/// Value struct holding an event's type code, data string, and start and end times, all set
/// together by its constructor.
/// </summary>
public struct SpecialEvent
{
	public int Type;
	public string Data;
	public int StartTime;
	public int EndTime;

	public SpecialEvent( int type, string data, int startTime, int endTime )
	{
		Type = type;
		Data = data;
		StartTime = startTime;
		EndTime = endTime;
	}
}
