/*
 * Wraps a server message that adds no parsed fields.
 */
using UnityEngine;

namespace Server
{
    public class StartDefenseMessage : BaseMessage
    {
        public StartDefenseMessage(byte[] data) : base(data) { }
    }
}
