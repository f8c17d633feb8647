/*
 * Parses comma-separated integers into a RankedInformation record: game mode, practice games,
 * career results and high rating, season number, offseason state, placement games, season results,
 * season high rating and current rating.
 */
using System;
using UnityEngine;

namespace Server
{
	public class RankedInfoUpdateMessage : BaseMessage
	{
		public RankedInformation rankedInfo = new RankedInformation();

		public RankedInfoUpdateMessage(byte[] data) : base(data)
		{
			try
			{
				string[] parts = this.BytesToString(data, 1).Split(new char[] { ',' });
				// A short payload is rejected here with an ArgumentException. The catch hands that
				// exception to ThrowNetworkMessageFormatException in the same way as any parse
				// failure.
				if( parts.Length < 15 )
				{
					throw new System.ArgumentException( "RankedInfoUpdateMessage message expecting at least 15 parts but received less." );
				}
					
				rankedInfo.GameMode = int.Parse(parts[0]);
				rankedInfo.PracticeGamesPlayed = int.Parse(parts[1]);
				rankedInfo.CareerWins = int.Parse(parts[2]);
				rankedInfo.CareerLosses = int.Parse(parts[3]);
				rankedInfo.CareerDraws = int.Parse(parts[4]);
				rankedInfo.CareerLeaves = int.Parse(parts[5]);
				rankedInfo.CareerHighRating = int.Parse(parts[6]);
				rankedInfo.SeasonNumber = int.Parse(parts[7]);
				// Any nonzero integer sets IsOffseason, so "1" gives true and "0" gives false.
				rankedInfo.IsOffseason = System.Convert.ToBoolean(int.Parse(parts[8]));
				rankedInfo.PlacementGamesRequired = int.Parse(parts[9]);
				rankedInfo.SeasonWins = int.Parse(parts[10]);
				rankedInfo.SeasonLosses = int.Parse(parts[11]);
				rankedInfo.SeasonDraws = int.Parse(parts[12]);
				rankedInfo.SeasonLeaves = int.Parse(parts[13]);
				rankedInfo.SeasonHighRating = int.Parse(parts[14]);
				rankedInfo.SeasonRating = int.Parse(parts[15]);
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
