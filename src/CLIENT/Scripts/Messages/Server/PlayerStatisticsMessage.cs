/*
 * Parses a comma-separated list of integers into stats, keeping the order in which they arrive.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class PlayerStatisticsMessage : BaseMessage 
	{
		public readonly List<int> stats = new List<int>();

		public PlayerStatisticsMessage(byte[] data) : base(data)
		{
			try
			{
				string text = this.BytesToString(data, 1);
				foreach (string part in text.Split(new char[] { ',' }))
				{
					// A field that is not a whole number makes int.Parse throw, and so does the
					// single empty field that an empty payload splits into.
					this.stats.Add(int.Parse(part));
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
