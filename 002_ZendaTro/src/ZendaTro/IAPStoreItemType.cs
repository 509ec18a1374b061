/*
 * Kinds of in-app store item, used as the keys of IAPStoreDataDict.
 */
namespace ZendaTro
{
    public enum IAPStoreItemType
    {
        PremiumCurrency = 0,
        StandardCurrency,
        Specials,
    }
}
