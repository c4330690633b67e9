// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and the generated GooglePlayTangle/AppleTangle key classes: no key exists, so every validation refuses with IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException() { }
        public InvalidReceiptDataException(string message) : base(message) { }
    }

    public class InvalidPublicKeyException : IAPSecurityException
    {
        public InvalidPublicKeyException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }

        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public string transactionID { get; set; }
        public string originalTransactionIdentifier { get; set; }
        public DateTime purchaseDate { get; set; }
        public int quantity { get; set; }
    }

    public class AppleReceipt
    {
        public string bundleID { get; set; }
        public string appVersion { get; set; }
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; set; }
    }

    public class AppleValidator
    {
        public AppleValidator(byte[] appleRootCertificate) { }

        public AppleReceipt Validate(byte[] receiptData)
        {
            throw new InvalidPublicKeyException("AppleValidator stand-in: no Apple root certificate is installed; receipt refused.");
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId) { }

        /// <summary>Validation stays in force: with no key to check a signature against, every receipt is refused.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new InvalidPublicKeyException("CrossPlatformValidator stand-in: no store public key is installed; receipt refused.");
        }
    }
}

/// <summary>The generated Google Play key class; no key is made, so the data is empty.</summary>
public class GooglePlayTangle
{
    public static byte[] Data() { return new byte[0]; }
}

/// <summary>The generated Apple root certificate class; no certificate is made, so the data is empty.</summary>
public class AppleTangle
{
    public static byte[] Data() { return new byte[0]; }
}
