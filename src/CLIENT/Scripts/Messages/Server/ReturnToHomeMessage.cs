/*
 * Wraps a server message that carries no parsed fields.
 */
using UnityEngine;

namespace Server
{
	public class ReturnToHomeMessage : BaseMessage 
	{
		public ReturnToHomeMessage(byte[] data) : base(data) 
		{ 
		}
	}
}
