/*
 * Wraps a server message that adds no parsed fields.
 */
using UnityEngine;

namespace Server
{
    public class StartNightMessage : BaseMessage
    {
        public StartNightMessage(byte[] data) : base(data) { }
    }
}
