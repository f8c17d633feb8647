/*
 * Parses comma-separated key*value integer pairs into the scrolls dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class PurchasedScrollsMessage : BaseMessage 
	{
		public Dictionary<int, int> scrolls = new Dictionary<int, int>();
		
		public PurchasedScrollsMessage(byte[] data) : base(data) 
		{ 
			try
			{
				string[] scrollStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
				for (int i = 0; i < scrollStrings.Length; ++i)
				{
					// For example, "4*2" gives key 4 and value 2. An entry without '*' overruns
					// kvp[1], and a repeated key makes Add throw; both go to the catch.
					string[] kvp = scrollStrings[i].Split(new char[] {'*'});
					this.scrolls.Add(Int32.Parse(kvp[0]), Int32.Parse(kvp[1]));
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
