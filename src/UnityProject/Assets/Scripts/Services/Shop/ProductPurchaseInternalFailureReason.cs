/// Why the client itself stopped a purchase before the store or the server saw it.
public enum ProductPurchaseInternalFailureReason
{
    StoreNotInitialized,
    ProductNotFound,
    ProductUnavailableForPurchase,
    UsernameEmpty
}
