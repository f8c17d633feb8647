/*
 * Wraps a server message with no fields beyond the base constructor.
 */
using UnityEngine;

namespace Server
{
    public class SuccessfulAccountCreationOrLinkingMessage : BaseMessage
    {
        public SuccessfulAccountCreationOrLinkingMessage(byte[] data) : base(data) { }
    }

}
