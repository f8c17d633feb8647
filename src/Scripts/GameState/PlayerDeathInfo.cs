/*
 * Records one player's death; Position starts at -1 until set.
 */
using System.Collections.Generic;

public class PlayerDeathInfo
{
	public int Position;

	public bool WasLynched;

	public List<int> How;

	public PlayerDeathInfo()
	{
		Position = -1;
	}
}
