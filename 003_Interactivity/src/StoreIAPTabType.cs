public enum StoreIAPTabType
{
  PremiumCurrency,
  SecondaryCurrency,
  CardPacks,
  
  /// <summary>
  /// Specials is 3; the blank line above does not skip a value.
  /// </summary>
  Specials,

  /// <summary>
  /// The gold tab is the premium currency tab (the store's "gold" link opens it).
  /// </summary>
  Gold = PremiumCurrency
}
