using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Singleton that sets up the in-app products with the store (the five store packs, the special
/// sale's products and the room unlocks) and buys them. Each purchase ends in GameHandler's
/// PurchaseSuccess (receipt and category: "store", "special" or "room") or PurchaseFailed.
/// </summary>
public class PurchaseHandler : MonoBehaviour, IStoreListener {

    // The store grid's five packs, by button index.
    private static readonly string[] m_storeProductIds = { "chips_pack_1", "chips_pack_2", "chips_pack_3", "chips_pack_4", "chips_pack_5" };

    private static PurchaseHandler m_instance;

    private IStoreController m_storeController;

    private string[] m_specialSaleProductIds = new string[0];
    // One entry per room in room order, null for a room with no unlock purchase.
    private List<string> m_roomUnlockProductIds = new List<string>();

    private string m_category = string.Empty;

    public static PurchaseHandler GetInstance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("PurchaseHandler");
                m_instance = go.AddComponent<PurchaseHandler>();
            }
            return m_instance;
        }
    }

    public void SetSpecialSaleProductIds(string[] ids)
    {
        m_specialSaleProductIds = ids;
    }

    public void AddRoomUnlockPurchaseIds(string id)
    {
        m_roomUnlockProductIds.Add(id);
    }

    public void InitializePurchasing()
    {
        if (m_storeController != null)
        {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in m_storeProductIds)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        foreach (string id in m_specialSaleProductIds)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        foreach (string id in m_roomUnlockProductIds)
        {
            if (id != null)
            {
                builder.AddProduct(id, ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(int storeIndex)
    {
        BuyProduct(ProductIdAt(m_storeProductIds, storeIndex), "store");
    }

    public void BuySpecialConsumable(int index)
    {
        BuyProduct(ProductIdAt(m_specialSaleProductIds, index), "special");
    }

    public void BuyRoomUnlock(int roomId)
    {
        BuyProduct(ProductIdAt(m_roomUnlockProductIds, roomId), "room");
    }

    private static string ProductIdAt(IList<string> ids, int index)
    {
        return (index >= 0 && index < ids.Count) ? ids[index] : null;
    }

    // Fails at once when the store is not set up or the product is unknown.
    private void BuyProduct(string productId, string category)
    {
        Product product = (m_storeController != null && productId != null) ? m_storeController.products.WithID(productId) : null;
        if (product == null || !product.availableToPurchase)
        {
            GetGameHandler().PurchaseFailed();
            return;
        }
        m_category = category;
        m_storeController.InitiatePurchase(product);
    }

    private GameHandler GetGameHandler()
    {
        return GameObject.Find("GameHandler").GetComponent<GameHandler>();
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        GetGameHandler().PurchaseSuccess(e.purchasedProduct.receipt, m_category);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        GetGameHandler().PurchaseFailed();
    }
}
