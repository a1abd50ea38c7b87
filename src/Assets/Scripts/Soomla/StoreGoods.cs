using System;
using Soomla.Store;

/// <summary>
/// This class defines our game economy, which includes virtual goods.
/// </summary>
public class StoreGoods : IStoreAssets {
    /// <summary>
    ///  Increment this number if you change any store setup. This will prompt SOOMLA to reinitialize the store with the new data.
    /// </summary>
    public static int version;


    /// <summary>
    /// Virtual Currency
    /// </summary>
    public VirtualCurrency CuboCurrency = new VirtualCurrency(
        "Cubo",
        "Cubo currency",
        "CurrencyCubo"
    );

    /// <summary>
    /// Virtual Currency Packs
    /// </summary>
    public static VirtualCurrencyPack Cubo2000Pack = new VirtualCurrencyPack(
        "Cubo 2000 Pack",
        "Pack of 2000 Cubos",
        "Cubo2000Pack",
        2000, // number of currencies in the pack
        "CurrencyCubo", // the currency associated with this pack
        new PurchaseWithMarket("cubo.pack.2000", 0.99));

    /// <summary>
    /// Bigger packs cost less per Cubo: 2000 for 0.99, 5000 for 1.99, 15000 for 4.99.
    /// </summary>
    public static VirtualCurrencyPack Cubo5000Pack = new VirtualCurrencyPack(
        "Cubo 5000 Pack",
        "Pack of 5000 Cubos",
        "Cubo5000Pack",
        5000, // number of currencies in the pack
        "CurrencyCubo", // the currency associated with this pack
        new PurchaseWithMarket("cubo.pack.5000", 1.99));

    /// <summary>
    /// The market ids must match the products registered with the app stores.
    /// </summary>
    public static VirtualCurrencyPack Cubo15000Pack = new VirtualCurrencyPack(
        "Cubo 15000 Pack",
        "Pack of 15000 Cubos",
        "Cubo15000Pack",
        15000, // number of currencies in the pack
        "CurrencyCubo", // the currency associated with this pack
        new PurchaseWithMarket("cubo.pack.15000", 4.99));

    /// <summary>
    /// Single Use Virtual Goods
    /// </summary>
    public static VirtualGood ComboTimeBonus = new SingleUseVG(
        "Combo Time Bonus", // name
        "Combos award extra seconds", // description
        "ComboTimeBonus", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 5) // the way this virtual good is purchased
    );

    /// <summary>
    /// Goods are bought by currency item id, so "CurrencyCubo" must stay equal to the currency's
    /// item id.
    /// </summary>
    public static VirtualGood ComboMoveBonus = new SingleUseVG(
        "Combo Move Bonus", // name
        "Combos award an extra moves", // description
        "ComboMoveBonus", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 5) // the way this virtual good is purchased
    );

    public static VirtualGood ComboXPBonus = new SingleUseVG(
        "Combo XP Bonus", // name
        "Combos award extra XP", // description
        "ComboXPBonus", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 10) // the way this virtual good is purchased
    );

    public static VirtualGood ComboCuboBonus = new SingleUseVG(
        "Combo Cubo Bonus", // name
        "Chance for combos to award Cubos", // description
        "ComboCuboBonus", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 10) // the way this virtual good is purchased
    );

    public static VirtualGood Bomb = new SingleUseVG(
        "Bomb", // name
        "Destroys a cube and all adjacent cubes", // description
        "Bomb", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 100) // the way this virtual good is purchased
    );

    public static VirtualGood Nuke = new SingleUseVG(
        "Nuke", // name
        "Destroys all cubes on screen", // description
        "Nuke", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 250) // the way this virtual good is purchased
    );

    /// <summary>
    /// Doubler prices: 500, 2000 and 5000 Cubos for 1, 6 and 24 hours.
    /// </summary>
    public static VirtualGood Doubler1Hour = new SingleUseVG(
        "1-Hour Doubler", // name
        "Doubles all Cubos, XP, Time, and Moves earned for 1 hour", // description
        "Doubler1Hour", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 500) // the way this virtual good is purchased
    );

    public static VirtualGood Doubler6Hour = new SingleUseVG(
        "6-Hour Doubler", // name
        "Doubles all Cubos, XP, Time, and Moves earned for 6 hours", // description
        "Doubler6Hours", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 2000) // the way this virtual good is purchased
    );

    /// <summary>
    /// Item ids, not field names, identify goods. Note "Doubler6Hours" and "Doubler24Hours" carry
    /// an s.
    /// </summary>
    public static VirtualGood Doubler24Hour = new SingleUseVG(
        "24-Hour Doubler", // name
        "Doubles all Cubos, XP, Time, and Moves earned for 24-hours", // description
        "Doubler24Hours", // item id
        new PurchaseWithVirtualItem("CurrencyCubo", 5000) // the way this virtual good is purchased
    );

    /// <summary>
    /// Non-consumable, so the store treats it as owned once bought.
    /// </summary>
    public static NonConsumableItem Tripler = new NonConsumableItem(
        "Tripler", // name
        "Triples everything earned", // description
        "Tripler", // item id
        new PurchaseWithMarket(new MarketItem("tripler", MarketItem.Consumable.NONCONSUMABLE, 2.99)) // Purchase with Market
    );

    /** Implement IStoreAssets interface to define our virtual economy data **/

    /// <summary>
    /// see parent
    /// </summary>
    public int GetVersion() {
        // The returned value is what the store compares. Raise this number when the setup changes.
        version = 1;
        return version;
    }

    /// <summary>
    /// see parent
    /// </summary>
    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{CuboCurrency};
    }

    /// <summary>
    /// see parent
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        // An item left out of these arrays is not registered with the store.
        return new VirtualCurrencyPack[]{Cubo2000Pack, Cubo5000Pack, Cubo15000Pack};
    }

    /// <summary>
    /// see parent
    /// </summary>
    public VirtualGood[] GetGoods() {
        return new VirtualGood[]{ComboTimeBonus, ComboMoveBonus, ComboCuboBonus, ComboXPBonus, Bomb, Nuke, Doubler1Hour, Doubler6Hour, Doubler24Hour};
    }

    /// <summary>
    /// see parent
    /// </summary>
    public NonConsumableItem[] GetNonConsumableItems() {
        return new NonConsumableItem[]{Tripler};
    }

    /// <summary>
    /// see parent
    /// </summary>
    public VirtualCategory[] GetCategories() {
        // No categories are defined.
        return new VirtualCategory[]{};
    }
}

/// <summary>
/// Helpers to read price and quantity from a store item.
/// </summary>
public static class StoreAssetExtensions {
    /// <summary>
    /// Returns Cubos for goods bought with currency and the market price for real-money items. Bomb
    /// gives 100 and Cubo5000Pack gives 1.99. Anything else logs and returns -1.
    /// </summary>
    public static float GetPrice(this PurchasableVirtualItem pvi) {
        PurchaseType purchaseType = pvi.PurchaseType;

        // Matches exact types only, so a subclass falls through to -1.
        if (purchaseType.GetType() == typeof(PurchaseWithVirtualItem)) {
            return ((PurchaseWithVirtualItem)purchaseType).Amount;
        } else if (purchaseType.GetType() == typeof(PurchaseWithMarket)) {
            return (float)((PurchaseWithMarket)purchaseType).MarketItem.Price;
        } else {
            UnityEngine.Debug.Log("Can't get price for " + pvi.Name);
            return -1f;
        }
    }

    /// <summary>
    /// Returns the pack size, for example 5000 for Cubo5000Pack, and 1 for any single item.
    /// </summary>
    public static int GetAmount(this PurchasableVirtualItem pvi) {
        if (pvi.GetType() == typeof(VirtualCurrencyPack)) {
            return ((VirtualCurrencyPack)pvi).CurrencyAmount;
        } else if (pvi.GetType() == typeof(SingleUsePackVG)) {
            return ((SingleUsePackVG)pvi).GoodAmount;
        } else {
            return 1;
        }
    }
}
