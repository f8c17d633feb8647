/*
 * Wraps a server message with no fields of its own beyond what the base constructor takes.
 */
using UnityEngine;

namespace Server
{
    public class PickHousesMessage : BaseMessage
    {
        public PickHousesMessage(byte[] data) : base(data) { }
    }
}
