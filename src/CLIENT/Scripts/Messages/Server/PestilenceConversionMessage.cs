/*
 * Wraps a server message with no parsed fields; only the base constructor sees the bytes.
 */
using UnityEngine;

namespace Server
{
    public class PestilenceConversionMessage : BaseMessage
    {
        public PestilenceConversionMessage(byte[] data) : base(data)
        {

        }
    }
}
