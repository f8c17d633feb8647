/*
 * Parses a comma-separated list of purchased lobby icon ids into lobbyIcons.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class PurchasedLobbyIconsMessage : BaseMessage 
	{
		public readonly List<int> lobbyIcons = new List<int>();
		
		public PurchasedLobbyIconsMessage(byte[] data) : base(data) 
		{ 
			try
			{
				string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
				for (int i = 0; i < charStrings.Length; ++i)
				{
					// A non-numeric or empty field throws here, so an empty payload is treated as
					// a format error.
					this.lobbyIcons.Add(Int32.Parse(charStrings[i]));
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
