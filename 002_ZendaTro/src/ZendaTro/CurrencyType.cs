namespace ZendaTro
{
    /// <summary>
    /// Premium and Standard are the in-game currencies; Real is a real-money price. Count marks no
    /// currency. The other names are the same currencies as written in some screens.
    /// </summary>
    public enum CurrencyType
    {
        Premium = 0,
        Standard,
        Real,
        Count,

        eCurrencyGold = Premium,
        Cash = Premium,
        DIAMOND = Premium,
        Coin = Premium,
        C1 = Premium,
        Dollars = Premium,
        Money = Premium,
        Gold = Standard,
        Coins = Standard,
        coins = Standard,
        Bucks = Standard,
        eCurrencyBucks = Standard,
        BrazilCoin = Standard,
        DOLLAR = Standard,
        Oil = Count,
    }
}
