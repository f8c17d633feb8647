/*
 * Reads a ticket type from the second byte and an optional quantity from the third byte.
 */
using System;
using UnityEngine;

namespace Server
{
	public class PopupTicketInfoMessage : BaseMessage 
	{
		public readonly int TicketType;
		/// <summary>
		/// Stays 3 when the payload has only two bytes, because the constructor then never
		/// overwrites it.
		/// </summary>
		public readonly int Quantity = 3;
		
		public PopupTicketInfoMessage(byte[] data) : base(data) 
		{ 
			try
			{
				this.TicketType = data[1];
				if (data.Length > 2) 
				{
					Quantity = System.Convert.ToInt32(data[2]);
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
