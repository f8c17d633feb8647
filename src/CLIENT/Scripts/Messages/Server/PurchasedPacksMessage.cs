/*
 * Parses a comma-separated list of purchased pack ids into packs, in order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class PurchasedPacksMessage : BaseMessage 
	{
		public readonly List<int> packs = new List<int>();

		public PurchasedPacksMessage(byte[] data) : base(data)
		{
			try
			{
				string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
				for (int i = 0; i < charStrings.Length; ++i)
				{
					// An empty payload splits into one empty field, and Int32.Parse rejects it
					// with an exception.
					this.packs.Add(Int32.Parse(charStrings[i]));
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
