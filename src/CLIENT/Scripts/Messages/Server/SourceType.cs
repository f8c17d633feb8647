namespace Server
{
    /// Whose whisper a PrivateMessage carries: one I sent, one sent to me, or one between two others.
    public enum SourceType
    {
        /// <summary>
        /// Values are decoded from the wire by ordinal; keep this member order.
        /// </summary>
        SenderMessage,
        RecipientMessage,
        WhisperMessage
    }
}
