/*
 * Turns every byte after the first into a boolean flag and logs each byte value with its index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
	public class ServerFlagsMessage : BaseMessage 
	{
		public List<bool> flags = new List<bool>();

		public ServerFlagsMessage(byte[] data) : base(data)
		{
			try
			{
				for (int i = 1; i < data.Length; ++i)
				{
					int flag = data[i];
					Debug.LogFormat( "Server Flag {0} : {1}", i, flag );
					// A byte above 1 counts as true, so 2 gives true and 1 gives false. List index
					// 0 holds byte 1.
					this.flags.Add(flag > 1);
				}
			}
			catch (Exception e)
			{
				this.ThrowNetworkMessageFormatException(e);
			}
		}
	}
}
