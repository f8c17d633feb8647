/*
 * Wraps a server message that carries no parsed fields.
 */
using UnityEngine;

namespace Server
{
    public class StartFirstDayMessage : BaseMessage
    {
        public StartFirstDayMessage(byte[] data) : base(data) { }
    }
}
