/*
 * Outcome of a receipt check; NotValidated means no validator ran, and Unknown covers failures
 * that match no other member.
 */
namespace Lanretor.Monetization
{
    public enum ValidationResult
    {
        Success,
        ConnectionError,
        InvalidBundleID,
        InvalidCurrencyCode,
        InvalidOrMissingKey,
        InvalidReceipt,
        NotValidated,
        ReceiptAlreadyUsed,
        ReceiptCancelled,
        ReceiptContainsMultipleInAppItems,
        ReceiptDoesNotContainInAppItems,
        Unknown
    }
}
