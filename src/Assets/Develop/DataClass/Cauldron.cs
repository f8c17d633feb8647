/*
 * Holds the client's copy of the cauldron state, which CauldronService fills in from server status
 * messages; every numeric field stays at -1 until a status arrives.
 */
using System.Collections.Generic;

public class Cauldron 
{
	public int CauldronType = -1;
	public int Progress = -1;
	public int ProgressTarget = -1;
	public int DailyPotionsRemaining = -1;
	public bool IsComplete = false;
	public int TimeToNextFreePotion = -1;
	public List<int> Potions = new List<int>();
	public List<ProductItem> Awards = new List<ProductItem>();
	public string PurchaseConfirmationProductId = "";
	public string PurchaseConfirmationPotionId = "";
	public string PurchaseConfirmationBucketId = "";
	public uint DataUpdatedByCooldownExpFlag = 0;


	/// <summary>
	/// After a reset every count is -1, so DailyPotionsRemaining fails the zero test and this
	/// returns false.
	/// </summary>
	public bool IsPrizeReadyToClaim()
	{
		bool result = false;

		if (Progress == ProgressTarget && !IsComplete && DailyPotionsRemaining == 0)
		{
			result = true;
		}

		return result;
	}
}
