using dortelor.tech;

namespace ZendaTro
{
    /// <summary>
    /// Data of one analytics event raised by a currency change: its type and the string and int
    /// fields sent with it.
    /// </summary>
    public class Analytics_EventInfo
    {
        public Analytics.AnalyticEventType eventType = Analytics.AnalyticEventType.CustomEvent;
        public hhDictionary<string, string> stringDataParams = new hhDictionary<string, string>();
        public hhDictionary<string, int> intDataParams = new hhDictionary<string, int>();

        /// <summary>
        /// Fills the fields a purchase event needs (currency, cost, quantity) from a price: the
        /// first currency of the price with a cost, bought once.
        /// </summary>
        public void ConvertToPurchaseData(CurrencyDict price)
        {
            foreach (var item in price)
            {
                if (item.Value != 0)
                {
                    stringDataParams["currency"] = item.Key.ToString();
                    stringDataParams["cost"] = item.Value.ToString();
                    intDataParams["quantity"] = 1;
                    break;
                }
            }
        }
    }
}
