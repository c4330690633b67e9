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
    }

    public class InvalidPublicKeyException : IAPSecurityException
    {
        public InvalidPublicKeyException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string packageName { get; private set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
    }

    public class AppleReceipt
    {
        public string bundleID { get; set; }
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
