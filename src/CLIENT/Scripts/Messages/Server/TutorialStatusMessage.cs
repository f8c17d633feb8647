// [type]
namespace Server
{
    /// <summary>
    /// Adds no fields; all it holds comes from the base constructor.
    /// </summary>
    public class TutorialStatusMessage : BaseMessage
    {
        public TutorialStatusMessage(byte[] data) : base(data) { }
    }
}
