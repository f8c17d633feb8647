/*
 * Wraps a server message with no payload fields of its own.
 */
using UnityEngine;

namespace Server
{
    public class StartDayMessage : BaseMessage
    {
        public StartDayMessage(byte[] data) : base(data) { }
    }
}
