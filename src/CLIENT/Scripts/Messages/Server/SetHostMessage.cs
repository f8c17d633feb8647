/*
 * Wraps a server message with no fields beyond what the base class takes.
 */
using UnityEngine;

namespace Server
{
	public class SetHostMessage : BaseMessage 
	{
		public SetHostMessage(byte[] data) : base(data) 
		{ 
		}
	}
}
