/*
 * Tracks a team's currency balances and reports changes to analytics. CurrencyData holds a
 * CurrencyDict and changes it through SetBalance, AddToBalance and SubtractFromBalance. Each of
 * these takes a snapshot of the old balance first, then may raise the static
 * onCurrencyBalaceChanged event and a per-call one-shot callback, passing the old and new
 * balances. AnalyticsEventSink and AnalyticsEventSource build such callbacks, which turn the
 * difference into economy events and user properties. CurrencyDict is a sorted map from currency
 * type to amount, with a funds check and in-place addition and subtraction.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CurrencyData
    {
        /// <summary>
        /// Raised for every balance change made with fireChangedEvent set to true, with the team id
        /// and the previous and new balances.
        /// </summary>
        public static event Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChanged;

        [JsonProperty]
        public CurrencyDict balance { get; private set; }

        public CurrencyData()
        {
            this.balance = new CurrencyDict();
        }
        
        /// <summary>
        /// Reads tokens until the object's EndObject and recognises only the balance property,
        /// handing its value to CurrencyDict.ReadJson. The result starts as an empty balance, so a
        /// missing property leaves it empty.
        /// </summary>
        public static CurrencyData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var self = new CurrencyData();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "balance":
                            self.balance = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return self;
        }
        
        //----------------------------------------------------------------
        // Analytics Event Handlers
        //----------------------------------------------------------------

        private static Dictionary<string, int> ip;

        // send an analytics event when currency is sunk or sourced
        // s in {"sink","source"}
        private static Action<string, CurrencyDict, CurrencyDict> AnalyticsEvent(string sinkOrSource, string reason, Func<Analytics_EventInfo> eventInfoFunc)
        {
            System.Action<string, CurrencyDict, CurrencyDict> resultAction;
            // The returned callback adds a Delta value for each changed currency, plus any extra
            // event data, and sends economy.<sink|source>.<reason>; for example, reason shop gives
            // economy.sink.shop. It then reports the premium and standard balances as user
            // properties. For Purchase and IAP events it re-adds the extra data and sends a
            // second, typed event under the same name, but only when the required params are
            // present.
            resultAction = (teamid, prev, curr) =>
            {
                // Casting 0 and 1 to CurrencyType covers only the first two enum values.
                for(int i=0;i<2;++i)
                {
                    // For example, a change from 100 to 80 adds a Delta of -20, named with the
                    // currency's name followed by Delta.
                    int delta = curr.get((CurrencyType)i,0)-prev.get((CurrencyType)i,0);
                    if (delta != 0) Analytics.AddEventDataInt(((CurrencyType)i).ToString()+"Delta", delta);
                }

                Analytics_EventInfo resultInfo = null;
                if( eventInfoFunc != null )
                {
                    // eventInfoFunc is evaluated once for each balance change, at the time the
                    // callback runs.
                    resultInfo = eventInfoFunc();
                    AddAnalyticsEventData(resultInfo);
                }

                Analytics.SendEventWithDefaults("economy."+sinkOrSource+"."+reason);

                // Update user levels
                Dictionary<string, string> userProperties = new Dictionary<string, string>();
                userProperties.Add("premiumbalance", curr.get(CurrencyType.Premium, 0).ToString());
                userProperties.Add("standardbalance", curr.get(CurrencyType.Standard, 0).ToString());
                Analytics.UpdateUserProperties(userProperties);
                if( resultInfo != null )
                {
                    switch( resultInfo.eventType )
                    {
                        case Analytics.AnalyticEventType.PurchaseEvent:
                            {
                                if( ValidateEventInfoParams(resultInfo.stringDataParams, resultInfo.intDataParams, resultInfo.eventType) )
                                {
                                    AddAnalyticsEventData(resultInfo);
                                    Analytics.AnalyticEventType type = resultInfo.eventType;
                                    Analytics.SendEvent("economy."+sinkOrSource+"."+reason, 0, 0, type);
                                }
                                else
                                {
                                    Debug.Assert(false, "Attempting to send Purchase event without missing params");
                                }
                            }
                            break;
                        case Analytics.AnalyticEventType.IAPEvent:
                            {
                                if( ValidateEventInfoParams(resultInfo.stringDataParams, resultInfo.intDataParams, resultInfo.eventType) )
                                {
                                    AddAnalyticsEventData(resultInfo);
                                    Analytics.AnalyticEventType type = resultInfo.eventType;
                                    Analytics.SendEvent("economy."+sinkOrSource+"."+reason, 0, 0, type);
                                }
                                else
                                {
                                    Debug.Assert(false, "Attempting to send IAP event without missing params");
                                }
                            }
                            break;
                        case Analytics.AnalyticEventType.CustomEvent:
                            break;
                    }
                }
            };
            return resultAction;
        }

        /// <summary>
        /// Purchase needs the string params currency and cost plus the int quantity. IAP needs the
        /// string params currency, itemName and cost plus the int amount. Any other type asserts
        /// and fails.
        /// </summary>
        private static bool ValidateEventInfoParams(dortelor.tech.hhDictionary<string, string> stringParams, dortelor.tech.hhDictionary<string, int> intParams, Analytics.AnalyticEventType eventType)
        {
            bool result = false;
            switch(eventType)
            {
                case Analytics.AnalyticEventType.PurchaseEvent:
                    {
                        if( stringParams.ContainsKey("currency") &&
                            stringParams.ContainsKey("cost") &&
                            intParams.ContainsKey("quantity") )
                        {
                            result = true;
                        }
                    }
                    break;
                case Analytics.AnalyticEventType.IAPEvent:
                    {
                        if( stringParams.ContainsKey("currency") &&
                            stringParams.ContainsKey("itemName") &&
                            stringParams.ContainsKey("cost") &&
                            intParams.ContainsKey("amount") )
                        {
                            result = true;
                        }
                    }
                    break;
                default:
                {
                    Debug.Assert(false, "Invalid event type for ValidateEventInfoStringParam. eventType: "+eventType);
                    result = false;
                }
                break;
            }

            return result;
        }

        /// <summary>
        /// Copies every string param and int param of the event info into the pending analytics
        /// event data.
        /// </summary>
        private static void AddAnalyticsEventData(Analytics_EventInfo eventInfo)
        {
            foreach(var item in eventInfo.stringDataParams)
            {
                Analytics.AddEventDataString(item.Key, item.Value);
            }
            foreach(var item in eventInfo.intDataParams)
            {
                Analytics.AddEventDataInt(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Builds the callback for spending, named under economy.sink.
        /// </summary>
        public static Action<string, CurrencyDict, CurrencyDict> AnalyticsEventSink(string reason, Func<Analytics_EventInfo> eventInfoFunc = null)
        {
            return AnalyticsEvent("sink", reason, eventInfoFunc);
        }

        /// <summary>
        /// Builds the callback for income, named under economy.source.
        /// </summary>
        public static Action<string, CurrencyDict, CurrencyDict> AnalyticsEventSource(string reason, Func<Analytics_EventInfo> eventInfoFunc = null)
        {
            return AnalyticsEvent("source", reason, eventInfoFunc);
        }

        //----------------------------------------------------------------

        internal void SetBalance(string teamid,  CurrencyDict balance, bool fireChangedEvent, Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChangedOneShot)
        {
            // The previous balance is captured first, so both the global event and the one-shot
            // callback receive the old and new values. The incoming dictionary is wrapped in a new
            // CurrencyDict instead of being stored directly. The global event runs before the
            // one-shot callback.
            var prev = new CurrencyDict(this.balance);
            
            this.balance = new CurrencyDict(balance);

            if( fireChangedEvent )
            {
                this.CurrencyBalanceChanged(teamid, prev, this.balance);
            }

            if( onCurrencyBalaceChangedOneShot != null )
            {
                onCurrencyBalaceChangedOneShot(teamid, prev, this.balance);
            }
        }

        internal void AddToBalance(string teamid, CurrencyDict currencyChange, bool fireChangedEvent, Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChangedOneShot)
        {
            // The snapshot is taken before AddCurrency runs, because AddCurrency changes balance
            // in place.
            var prev = new CurrencyDict(this.balance);

            // add the currency change to the balance
            this.balance.AddCurrency(currencyChange);

            if( fireChangedEvent )
            {
                this.CurrencyBalanceChanged(teamid, prev, this.balance);
            }

            if( onCurrencyBalaceChangedOneShot != null )
            {
                onCurrencyBalaceChangedOneShot(teamid, prev, this.balance);
            }
        }

        internal void SubtractFromBalance(string teamid, CurrencyDict currencyChange, bool fireChangedEvent, Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChangedOneShot)
        {
            // Follows the same order as AddToBalance. SubtractCurrency sets no lower limit, so the
            // result can go negative.
            var prev = new CurrencyDict(this.balance);

            // subtract the currency change from the balance
            this.balance.SubtractCurrency(currencyChange);

            if( fireChangedEvent )
            {
                this.CurrencyBalanceChanged(teamid, prev, this.balance);
            }

            if( onCurrencyBalaceChangedOneShot != null )
            {
                onCurrencyBalaceChangedOneShot(teamid, prev, this.balance);
            }
        }

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        private void CurrencyBalanceChanged(string teamid, CurrencyDict previousBalance, CurrencyDict newBalance)
        {
            if( onCurrencyBalaceChanged != null )
            {
                onCurrencyBalaceChanged(teamid, previousBalance, newBalance);
            }
        }
    }

    /// <summary>
    /// A currency type missing from this map counts as 0 in the checks and arithmetic below.
    /// </summary>
    public class CurrencyDict : hhSortedDictionary<CurrencyType, int>
    {
        public CurrencyDict() : base() {}

        public CurrencyDict(CurrencyDict source) : base((hhSortedDictionary<CurrencyType, int>)source)
        {}

        public static CurrencyDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<CurrencyDict, CurrencyType, int>(reader, objectType, existingValue, serializer, null);
        }

        /// <summary>
        /// True only if every currency in cost is covered. For example, a balance of Standard 50
        /// against a cost of Standard 60 fails, and a currency missing from the balance counts as
        /// 0. An empty cost is always affordable.
        /// </summary>
        public bool SufficientFunds(CurrencyDict cost)
        {
            foreach(var item in cost.Keys)
            {
                if( this.get(item,0) < cost[item] )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// After the call, the balance contains every key in currencyChange, and amounts are not
        /// clamped.
        /// </summary>
        public void AddCurrency(CurrencyDict currencyChange)
        {
            foreach(var item in currencyChange.Keys)
            {
                // add the currency if it doesn't exist
                if (!this.ContainsKey(item))
                    this.Add(item,0);

                this[item] += currencyChange[item];
            }
        }

        /// <summary>
        /// Subtracting 30 of a currency the balance lacks leaves it at -30; no funds check happens
        /// here.
        /// </summary>
        public void SubtractCurrency(CurrencyDict currencyChange)
        {
            foreach(var item in currencyChange.Keys)
            {
                // add the currency if it doesn't exist
                if (!this.ContainsKey(item))
                    this.Add(item,0);

                this[item] -= currencyChange[item];
            }
        }
    }

    /// <summary>
    /// An inventory item of type Currency that carries which currency and how much of it; both
    /// values are serialized.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CurrencyItemData : InventoryItemData
    {
        public CurrencyItemData(CurrencyType ctype, int amount) : base(InventoryItemType.Currency)
        {
            this._ctype = ctype;
            this._amount = amount;
        }

        [JsonProperty] public int _amount {get; internal set;}
        [JsonProperty] public CurrencyType _ctype {get; internal set;}
    }
}
