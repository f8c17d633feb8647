namespace Shop
{
    /// Ids of the shop's account items.
    public enum AccountIdType
    {
        /// <summary>
        /// Ids are numbered from 0; keep the values as they are.
        /// </summary>
        NAME_CHANGE = 0
    }
}
