/*
 * Reads a redeem result from the second byte. When more bytes follow, it also reads an item type
 * from the third byte and an item id from the first comma-separated field of the text after it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class RedeemMessage : BaseMessage
    {
        public readonly RedeemResult Result;

        //item info
        public readonly int ItemType;
        public readonly int ItemId;

        public readonly List<string> AdditionalValues;
		
		public RedeemMessage(byte[] data) : base(data) 
		{ 
			try
			{
                Result = (RedeemResult)data[1];
                
                // A two-byte payload leaves ItemType and ItemId at 0.
                if (data.Length > 2) 
				{
					ItemType = data[2];

                    string[] parts = this.BytesToString(data, 3).Split(new char[] { ',' });
                    ItemId = Int32.Parse(parts[0]);
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
    }
}
