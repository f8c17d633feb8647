/*
 * Wraps a server message with no payload fields of its own.
 */
using UnityEngine;

namespace Server
{
    public class StartJudgementMessage : BaseMessage
    {
        public StartJudgementMessage(byte[] data) : base(data) { }
    }
}
