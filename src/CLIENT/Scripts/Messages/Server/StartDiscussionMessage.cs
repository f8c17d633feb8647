/*
 * Wraps a server message with no fields beyond the base constructor.
 */
using UnityEngine;

namespace Server
{
    public class StartDiscussionMessage : BaseMessage
    {
        public StartDiscussionMessage(byte[] data) : base(data) { }
    }
}
