using System.Linq;

namespace Client.Global
{
    // [SystemCommand][command+1] args [00]: args as UTF-8 text, or the raw bytes given (e.g. a code byte)
    public class SystemCommandMessage : BaseMessage
    {
        public SystemCommandMessage(int command, string args) : base(MessageType.SystemCommand, Bytes(command), args)
        {
        }

        public SystemCommandMessage(int command, byte[] args) : base(MessageType.SystemCommand, Bytes(command).Concat(args).ToArray())
        {
        }
    }
}
