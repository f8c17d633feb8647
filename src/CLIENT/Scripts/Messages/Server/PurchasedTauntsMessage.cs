/*
 * Parses comma-separated key*value integer pairs into the taunts dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class PurchasedTauntsMessage : BaseMessage 
	{
		public Dictionary<int, int> taunts = new Dictionary<int, int>();

		public PurchasedTauntsMessage(byte[] data) : base(data) 
		{ 
			try
			{
				string[] tauntStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
				for (int i = 0; i < tauntStrings.Length; ++i)
				{
					// For example, "7*1" becomes key 7 with value 1. A missing '*' overruns
					// kvp[1], and a key seen twice makes Dictionary.Add throw.
					string[] kvp = tauntStrings[i].Split(new char[] {'*'});
					this.taunts.Add(Int32.Parse(kvp[0]), Int32.Parse(kvp[1]));
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
