// Stand-in for the app store behind Unity IAP: answers every purchase unpaid unless a test set BillingStandIn.Paid.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    // Stand-in only (not a Unity API): the switch that lets a test's own call make purchases paid.
    public static class BillingStandIn
    {
        public static bool Paid;

        private const string SigningKey = "billing-stand-in";
        private const string PackageName = "com.example.poker";
        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Lowercase hex HMAC-SHA256 of "productId|purchaseToken" with the stand-in's key.
        private static string Sign(string productId, string purchaseToken)
        {
            byte[] mac = HMACSHA256.HashData(Encoding.UTF8.GetBytes(SigningKey),
                                             Encoding.UTF8.GetBytes(productId + "|" + purchaseToken));
            return Convert.ToHexString(mac).ToLowerInvariant();
        }

        // Google Play shaped receipt in Unity IAP's wrapper: {Store, TransactionID, Payload{json, signature}}.
        internal static string MakeReceipt(string productId, string transactionId)
        {
            string token = Guid.NewGuid().ToString("N");
            string json = JsonSerializer.Serialize(new {
                packageName = PackageName,
                productId = productId,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = token
            }, s_json);
            string payload = JsonSerializer.Serialize(new { json = json, signature = Sign(productId, token) }, s_json);
            return JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = transactionId, Payload = payload }, s_json);
        }
    }

    public static class UnityPurchasing
    {
        // The local store knows every product it is given and is ready at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStoreController controller = new StandInStoreController(listener);
            foreach (ProductDefinition def in builder.m_products)
            {
                controller.products.m_all.Add(new Product { definition = def });
            }
            listener.OnInitialized(controller, null);
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener m_listener;
        private readonly ProductCollection m_products = new ProductCollection();

        public StandInStoreController(IStoreListener listener)
        {
            m_listener = listener;
        }

        public ProductCollection products { get { return m_products; } }

        // The game buys only products it got from this store's collection.
        public void InitiatePurchase(Product product)
        {
            if (!BillingStandIn.Paid)
            {
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = BillingStandIn.MakeReceipt(product.definition.id, Guid.NewGuid().ToString("N"));
            m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }
    }
}
