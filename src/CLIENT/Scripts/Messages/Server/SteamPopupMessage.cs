/*
 * Wraps a server message with no payload fields of its own.
 */
using UnityEngine;

namespace Server
{
    public class SteamPopupMessage : BaseMessage
    {
        public SteamPopupMessage(byte[] data) : base(data) { }
    }
}
