using System;
using System.Text;

namespace Server
{
    /// A message from the server: its type in the first byte, the fields after it. Each subclass
    /// parses its own fields from the bytes, as TOSNetworkService hands them over.
    public abstract class BaseMessage
    {
        public int MessageType;
        public byte[] RawData;

        public BaseMessage(byte[] data)
        {
            RawData = data;
            // An empty array throws here. Subclasses' try blocks do not cover this base call, so
            // that exception is not wrapped.
            MessageType = data[0];
        }

        /// The text from `start` to the end of the message.
        protected string BytesToString(byte[] data, int start)
        {
            // A start equal to data.Length gives an empty string; a start beyond it throws.
            return Encoding.UTF8.GetString(data, start, data.Length - start);
        }

        /// Booleans come as 1 (false) or 2 (true).
        protected bool GetBoolValue(byte value)
        {
            return value == 2;
        }

        protected void ThrowNetworkMessageFormatException(Exception e)
        {
            // Keeps the caught exception as the inner one and names the subclass in the text.
            throw new NetworkMessageParseException(string.Format("{0} could not be parsed: {1}", GetType().Name, e.Message), e);
        }
    }
}
