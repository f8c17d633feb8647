/*
 * Wraps a server message that adds no fields; only the base constructor receives its bytes.
 */
using UnityEngine;

namespace Server
{
    public class PayPalCCSaleCompleteMessage : BaseMessage
    {
        public PayPalCCSaleCompleteMessage(byte[] data) : base(data){ }
    }
}
