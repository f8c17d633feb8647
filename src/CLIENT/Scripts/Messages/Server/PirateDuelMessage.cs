/*
 * Wraps a server message with no parsed fields; the base constructor gets the whole array.
 */
using UnityEngine;

namespace Server
{
	public class PirateDuelMessage : BaseMessage 
	{
		public PirateDuelMessage(byte[] data) : base(data) 
		{ 
		}
	}
}
