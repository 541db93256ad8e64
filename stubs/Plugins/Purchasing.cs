// Stand-in for the studio's store (Dordevel.Purchasing): billing answers unpaid, the shop is closed and lists nothing unless a test opens it.
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.Purchasing
{
    public class PurchaseInfo
    {
        readonly string id;

        internal PurchaseInfo(string id, string priceString)
        {
            this.id = id;
            PriceString = priceString;
        }

        public string PriceString { get; }

        public bool IsMyID(string productId)
        {
            return id == productId;
        }
    }

    public class Purchaser
    {
        static Purchaser instance;
        bool shopAvailable;
        readonly List<PurchaseInfo> products = new List<PurchaseInfo>();

        static Purchaser()
        {
            Engine.Resetting += () => instance = null;
        }

        public static Purchaser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Purchaser();
                }
                return instance;
            }
        }

        public bool IsShopAvailable()
        {
            return shopAvailable;
        }

        public IEnumerable<PurchaseInfo> GetPurchasesInfo()
        {
            return products;
        }

        // No purchase completes here.
        public void BuyProductWithId(string productId)
        {
            Debug.Log("Store: purchase of " + productId + " requested, billing unavailable");
        }

        // Stand-in only, for tests.
        public void SetShopAvailable(bool available)
        {
            shopAvailable = available;
        }

        // Stand-in only, for tests.
        public void AddProduct(string id, string priceString)
        {
            products.Add(new PurchaseInfo(id, priceString));
        }
    }
}
