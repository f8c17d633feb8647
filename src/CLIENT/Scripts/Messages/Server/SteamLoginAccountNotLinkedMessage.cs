/*
 * Wraps a server message that carries no parsed fields.
 */
using UnityEngine;

namespace Server
{
    public class SteamLoginAccountNotLinkedMessage : BaseMessage
    {
        public SteamLoginAccountNotLinkedMessage(byte[] data) : base(data) { }
    }
}
