/// The user's answer to a party invite (PartyResponseMessage): Loading when the invite is
/// being taken up, then Accept, or Deny.
public enum PartyResponse
{
    /// <summary>
    /// Ordinal values: Loading 0, Accept 1, Deny 2. Reordering changes them.
    /// </summary>
    Loading,
    Accept,
    Deny
}
