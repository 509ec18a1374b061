/*
 * Chooses which LongLivedEventData subtype to create when reading JSON, based on the object's
 * EventType string; this converter cannot write JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace Sky
{
    public class EventDataConverter : JsonCreationConverter<LongLivedEventData>
    {
        private static Dictionary<string, int> vv = null;

        public EventDataConverter():base()
        {}
        
        /// <summary>
        /// A missing EventType gives null, so it and any unrecognised value reach the default case
        /// and yield a plain LongLivedEventData.
        /// </summary>
        protected override LongLivedEventData Create(Type objectType, JObject jObject)
        {
            var je = "EventType";
            string type = (String)jObject[je];
            switch (type)
            {
                case "ThirdPartyReward":
                    return new ThirdPartyRewardEventData();
                case "ThirdPartyVideoValidation":
                    return new ThirdPartyVideoValidationData();
                default:
                    return new LongLivedEventData();
            }
        }
  
        /// <summary>
        /// Any serialization that goes through this converter throws NotSupportedException.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
