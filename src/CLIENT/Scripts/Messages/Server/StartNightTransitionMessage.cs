/*
 * Wraps a server message with no fields beyond the base constructor.
 */
using UnityEngine;

namespace Server
{
    public class StartNightTransitionMessage : BaseMessage
    {
        public StartNightTransitionMessage(byte[] data) : base(data) { }
    }
}
