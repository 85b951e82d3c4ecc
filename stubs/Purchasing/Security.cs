// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). Not the real
// library: no cryptography. The tangles hold no keys, and the validator accepts exactly the
// receipts the stand-in store issued for this app (see StandInStore), refusing anything else.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID, string packageName, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        readonly string bundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            bundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            IssuedReceipt issued;
            if (string.IsNullOrEmpty(unityIAPReceipt) || !StandInStore.Driver.issued.TryGetValue(unityIAPReceipt, out issued))
                throw new IAPSecurityException("Receipt was not issued by the store.");
            if (issued.bundleId != bundleId)
                throw new IAPSecurityException("Receipt belongs to another app: " + issued.bundleId);
            return new IPurchaseReceipt[] { new GooglePlayReceipt(issued.productId, issued.transactionId, issued.bundleId, issued.purchaseDate) };
        }
    }

    // The obfuscated store keys the editor generates; the stand-in has none.
    public class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
