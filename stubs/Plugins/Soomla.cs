// Stand-in for the Soomla store plugin (namespaces Soomla, Soomla.Store): the virtual economy the game defines in
// StoreGoods, balances per item id saved through PlayerPrefs, the store events the game listens to, and a
// billing stand-in for market purchases that answers unpaid (OnMarketPurchaseCancelled) unless a test calls Billing.PayNextPurchase().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public abstract class VirtualItem
    {
        public string Name, Description, ItemId;
        protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
    }

    public abstract class PurchaseType { }

    public class PurchaseWithVirtualItem : PurchaseType
    {
        public string TargetItemId;
        public int Amount;
        public PurchaseWithVirtualItem(string targetItemId, int amount) { TargetItemId = targetItemId; Amount = amount; }
    }

    public class MarketItem
    {
        public enum Consumable { NONCONSUMABLE, CONSUMABLE }
        public string ProductId;
        public Consumable consumable;
        public double Price;
        public MarketItem(string productId, Consumable consumable, double price) { ProductId = productId; this.consumable = consumable; Price = price; }
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;
        public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, MarketItem.Consumable.CONSUMABLE, price)) { }
        public PurchaseWithMarket(MarketItem marketItem) { MarketItem = marketItem; }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) { PurchaseType = purchaseType; }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class SingleUsePackVG : VirtualGood
    {
        public int GoodAmount;
        /// <summary>
        /// There is only a private parameterless constructor, so no pack can be built, unlike
        /// Soomla's public constructor that takes the good's id and the amount.
        /// </summary>
        SingleUsePackVG() : base(null, null, null, null) { }
    }

    public class NonConsumableItem : PurchasableVirtualItem
    {
        public NonConsumableItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory { }

    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        NonConsumableItem[] GetNonConsumableItems();
        VirtualCategory[] GetCategories();
    }

    public static class StoreEvents
    {
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<VirtualGood, int, int> OnGoodBalanceChanged;
        public static event Action<PurchasableVirtualItem, string, string, string> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;

        internal static void Initialized() { foreach (Action a in Live.Of(OnSoomlaStoreInitialized)) a(); }
        internal static void GoodBalance(VirtualGood g, int total, int delta) { foreach (Action<VirtualGood, int, int> a in Live.Of(OnGoodBalanceChanged)) a(g, total, delta); }
        internal static void MarketPurchase(PurchasableVirtualItem i, string token, string payload, string order) { foreach (Action<PurchasableVirtualItem, string, string, string> a in Live.Of(OnMarketPurchase)) a(i, token, payload, order); }
        internal static void MarketPurchaseCancelled(PurchasableVirtualItem i) { foreach (Action<PurchasableVirtualItem> a in Live.Of(OnMarketPurchaseCancelled)) a(i); }
        internal static void Refreshed(List<MarketItem> items) { foreach (Action<List<MarketItem>> a in Live.Of(OnMarketItemsRefreshFinished)) a(items); }
    }

    public static class StoreInfo
    {
        internal static readonly Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();
        static readonly List<VirtualGood> goods = new List<VirtualGood>();
        static readonly List<NonConsumableItem> nonConsumables = new List<NonConsumableItem>();
        internal static readonly List<VirtualCurrencyPack> Packs = new List<VirtualCurrencyPack>();

        internal static void Load(IStoreAssets assets)
        {
            Items.Clear(); goods.Clear(); nonConsumables.Clear(); Packs.Clear();
            foreach (var c in assets.GetCurrencies()) Items[c.ItemId] = c;
            foreach (var p in assets.GetCurrencyPacks()) { Items[p.ItemId] = p; Packs.Add(p); }
            foreach (var g in assets.GetGoods()) { Items[g.ItemId] = g; goods.Add(g); }
            foreach (var n in assets.GetNonConsumableItems()) { Items[n.ItemId] = n; nonConsumables.Add(n); }
        }

        public static List<VirtualGood> GetVirtualGoods() { return new List<VirtualGood>(goods); }
        public static List<NonConsumableItem> GetNonConsumableItems() { return new List<NonConsumableItem>(nonConsumables); }

        /// <summary>
        /// An unknown or null id logs an error and gives null here, where Soomla throws
        /// VirtualItemNotFoundException; the callers below just return on null.
        /// </summary>
        internal static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (Items.TryGetValue(itemId ?? "", out item)) return item;
            Debug.LogError("SOOMLA StoreInfo: no virtual item with id " + itemId);
            return null;
        }

        internal static List<MarketItem> MarketItems()
        {
            var list = new List<MarketItem>();
            foreach (var item in Items.Values)
            {
                var p = item as PurchasableVirtualItem;
                if (p != null && p.PurchaseType is PurchaseWithMarket) list.Add(((PurchaseWithMarket)p.PurchaseType).MarketItem);
            }
            return list;
        }
    }

    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.Load(storeAssets);
            Debug.Log("SOOMLA: store initialized (version " + storeAssets.GetVersion() + ", " + StoreInfo.Items.Count + " items)");
            StoreEvents.Initialized();
        }

        public static void RefreshInventory()
        {
            // No market is asked here. The list is built from the PurchaseWithMarket items that
            // Initialize loaded, with their prices as the assets define them, and the event fires
            // at once.
            var items = StoreInfo.MarketItems();
            Debug.Log("SOOMLA: market items refreshed (" + items.Count + ")");
            StoreEvents.Refreshed(items);
        }
    }

    // The billing service stand-in: no store on this machine, so a purchase goes unpaid unless a test pays it.
    public static class Billing
    {
        static bool payNext;
        public static void PayNextPurchase() { payNext = true; }

        internal static bool Purchase(MarketItem item)
        {
            bool paid = payNext;
            payNext = false;
            Debug.Log("Billing: purchase of " + item.ProductId + " for $" + item.Price + (paid ? " paid" : " not paid"));
            return paid;
        }
    }

    public static class StoreInventory
    {
        const string Prefix = "soomla.balance.";

        static string Key(string itemId) { return Prefix + itemId; }

        public static int GetItemBalance(string itemId)
        {
            return PlayerPrefs.GetInt(Key(itemId), 0);
        }

        public static void GiveItem(string itemId, int amount)
        {
            VirtualItem item = StoreInfo.GetItemByItemId(itemId);
            if (item == null) return;
            var pack = item as VirtualCurrencyPack;
            if (pack != null) { GiveItem(pack.CurrencyItemId, pack.CurrencyAmount * amount); return; }
            Change(item, amount);
        }

        public static void TakeItem(string itemId, int amount)
        {
            VirtualItem item = StoreInfo.GetItemByItemId(itemId);
            if (item != null) Change(item, -amount);
        }

        public static bool NonConsumableItemExists(string itemId)
        {
            return GetItemBalance(itemId) > 0;
        }

        public static void BuyItem(string itemId)
        {
            var item = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
            if (item == null) return;
            var withItem = item.PurchaseType as PurchaseWithVirtualItem;
            if (withItem != null)
            {
                int balance = GetItemBalance(withItem.TargetItemId);
                // A balance that is too small only logs and returns, while Soomla throws
                // InsufficientFundsException, so the caller gets no sign that the purchase failed.
                if (balance < withItem.Amount)
                {
                    Debug.Log("SOOMLA: not enough " + withItem.TargetItemId + " to buy " + itemId + " (" + balance + " < " + withItem.Amount + ")");
                    return;
                }
                TakeItem(withItem.TargetItemId, withItem.Amount);
                GiveItem(itemId, 1);
                Debug.Log("SOOMLA: bought " + itemId + " for " + withItem.Amount + " " + withItem.TargetItemId);
                return;
            }
            MarketItem market = ((PurchaseWithMarket)item.PurchaseType).MarketItem;
            // The market purchase ends within this call. It is cancelled unless
            // Billing.PayNextPurchase was called first, and a paid purchase gets a generated token
            // and order id; Soomla finishes market purchases later, through the store's billing.
            if (!Billing.Purchase(market)) { StoreEvents.MarketPurchaseCancelled(item); return; }
            GiveItem(itemId, 1);
            string order = "order." + Guid.NewGuid().ToString("N");
            StoreEvents.MarketPurchase(item, "token." + market.ProductId, "", order);
        }

        static void Change(VirtualItem item, int delta)
        {
            int old = GetItemBalance(item.ItemId);
            int total = Math.Max(0, old + delta);
            if (item is NonConsumableItem) total = Math.Min(total, 1);
            PlayerPrefs.SetInt(Key(item.ItemId), total);
            if (total == old) return;
            if (item is VirtualGood) StoreEvents.GoodBalance((VirtualGood)item, total, total - old);
        }
    }
}

// Shared by the plugin stand-ins: a static event reaches only handlers whose behaviour still lives
// (a scene torn down without OnDisable leaves its handlers subscribed).
internal static class Live
{
    internal static IEnumerable<Delegate> Of(Delegate d)
    {
        if (d == null) yield break;
        foreach (Delegate h in d.GetInvocationList())
        {
            var o = h.Target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && o == null) continue;
            yield return h;
        }
    }
}
