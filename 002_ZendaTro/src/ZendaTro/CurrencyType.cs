namespace ZendaTro
{
    /// <summary>
    /// Premium and Standard are the in-game currencies (only the first two are reported in
    /// analytics); Real is a real-money price. Count marks no currency.
    /// </summary>
    public enum CurrencyType
    {
        Premium = 0,
        Standard,
        Real,
        Count,
    }
}
