public enum StoreIAPTabType
{
  PremiumCurrency,
  SecondaryCurrency,
  CardPacks,
  
  /// <summary>
  /// Specials is 3; the blank line above does not skip a value.
  /// </summary>
  Specials
}
