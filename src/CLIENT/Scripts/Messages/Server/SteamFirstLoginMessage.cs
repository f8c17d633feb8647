/*
 * Wraps a server message with no parsed fields. The class carries the Obsolete attribute, so any
 * use of it is flagged.
 */
using System;
using UnityEngine;

namespace Server
{
    [System.Obsolete("This message is not longer used by the client, although it still gets sent by the server.")]
    public class SteamFirstLoginMessage : BaseMessage
    {
        public SteamFirstLoginMessage(byte[] data) : base(data) { }
    }
}
