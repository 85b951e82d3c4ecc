// Stand-in for the app store behind Unity IAP (Google Play billing). Not a real store: it never
// takes money. Its state lives on a hidden driver object, so it starts afresh after
// EngineHost.Reset() (which destroys the driver; the next use makes a new one).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        static StandInStoreDriver driver = null;

        internal static StandInStoreDriver Driver
        {
            get
            {
                if (driver == null)
                {
                    driver = EngineHost.Hidden<StandInStoreDriver>("StandInStore");
                }
                return driver;
            }
        }

        // TEST HOOK ONLY: makes the next InitiatePurchase (and only that one) answer paid, through
        // ProcessPurchase with a freshly issued receipt. This is the only way anything is ever
        // paid. Nothing in the game, the player or any setting may call it: only a test's own code.
        public static void PayNextPurchase() { Driver.payNext = true; }

        // The product ids the game asked to buy since the last reset, in order.
        public static IReadOnlyList<string> RequestedProductIds { get { return Driver.requested.AsReadOnly(); } }
    }

    sealed class IssuedReceipt
    {
        public string productId;
        public string transactionId;
        public string bundleId;
        public DateTime purchaseDate;
    }

    // Runs the store's queued answers in Update, each on a frame after the one it was queued in.
    sealed class StandInStoreDriver : MonoBehaviour
    {
        sealed class Pending
        {
            public int frame;
            public Action action;
            public Func<bool> ready;
        }

        readonly List<Pending> queue = new List<Pending>();
        internal readonly List<string> requested = new List<string>();
        internal readonly Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();
        internal bool payNext;

        internal void Later(Action action, Func<bool> ready = null)
        {
            queue.Add(new Pending { frame = Time.frameCount, action = action, ready = ready });
        }

        internal bool TakePayment()
        {
            bool paid = payNext;
            payNext = false;
            return paid;
        }

        internal string IssueReceipt(string productId)
        {
            string transactionId = "STANDIN." + Guid.NewGuid().ToString("N");
            string receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "StandInStore" },
                { "TransactionID", transactionId },
                { "Payload", productId },
            });
            issued[receipt] = new IssuedReceipt
            {
                productId = productId,
                transactionId = transactionId,
                bundleId = Application.identifier,
                purchaseDate = DateTime.UtcNow,
            };
            return receipt;
        }

        void Update()
        {
            foreach (Pending p in queue.ToArray())
            {
                if (p.frame >= Time.frameCount || (p.ready != null && !p.ready())) continue;
                queue.Remove(p);
                try { p.action(); }
                catch (Exception e) { EngineHost.HandleException(e); }
            }
        }
    }
}
