namespace Server
{
    // The layout of OtherMafiaMessage: [type]([position+1][role+1])... one pair per coven member
    public class OtherWitchesMessage : OtherMafiaMessage
    {
        /// <summary>
        /// All parsing is inherited, so the wire layout must stay identical to OtherMafiaMessage.
        /// </summary>
        public OtherWitchesMessage(byte[] data) : base(data)
        {
        }
    }
}
