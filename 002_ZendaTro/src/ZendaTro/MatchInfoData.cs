/*
 * Holds a match's entry cost (an energy amount, an energy type and a currency cost) and converts
 * it to and from JSON by hand. ReadJson starts from the constructor's values and overwrites only
 * the properties it finds. WriteJson leaves out energyCost when it is 1 and energyType when its
 * integer value is 0, so an omitted value comes back from the constructor on the next read.
 */
using Newtonsoft.Json;

using dortelor.tech;
using ZendaTro;

namespace ZendaTro
{
    public class MatchInfoData
    {
	    private const int energyCost_DEFAULT = 1;	
	    private const EnergyType energyType_DEFAULT = (EnergyType)0;

        public int energyCost ; // DEFAULT: 1
        public EnergyType energyType ; // DEFAULT: 0
        public CurrencyDict currencyCost ; // DEFAULT: new 

        public MatchInfoData()
        {
            this.currencyCost = new CurrencyDict();
            this.energyCost = 1;
            this.energyType = EnergyType.GameEnergy;
        }

        public static MatchInfoData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {    
            var obj = new MatchInfoData(); 
     
     
            // Each Read moves on one token, and the first EndObject seen here ends this object.
            // Every nested reader, such as CurrencyDict.ReadJson, must therefore consume its whole
            // value, or its closing token would end this object early.
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                    {
                        switch (reader.Value.ToString())
                        {
                            case "energyCost": obj.energyCost = JsonDeserializer.DeserializeValue<int>(reader); break;
                            case "energyType": obj.energyType = JsonDeserializer.DeserializeValue<EnergyType>(reader); break;
                            case "currencyCost": obj.currencyCost = ((CurrencyDict.ReadJson(reader, objectType, existingValue, serializer))); break;
                            // An unknown property has its value skipped, so the next Read lands on
                            // the following property name.
                            default: reader.Skip(); break;
                        };
                        break;
                    }
                    case JsonToken.EndObject: 
                    {
                        return obj;
                    }
                }
            }
            return obj;
         }
        
        
    	public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    	{    
            if (value == null)
            {
                writer.WriteNull();
                 return;
            }
            var obj = (MatchInfoData)value;
    	    writer.WriteStartObject();
    
            if((int)obj.energyCost != (1))
            {
                writer.WritePropertyName("energyCost");
                writer.WriteValue((int)obj.energyCost);
            }
            if((int)obj.energyType != (0))
            {
                writer.WritePropertyName("energyType");
                writer.WriteValue((object)obj.energyType);
            }
            // currencyCost is written through the serializer but read back through
            // CurrencyDict.ReadJson. A null currencyCost is left out, and the reader then keeps
            // the constructor's new empty CurrencyDict.
            if(obj.currencyCost != null)
            {
                writer.WritePropertyName("currencyCost");
                serializer.Serialize(writer, obj.currencyCost);
            }        
            
    		writer.WriteEndObject();
    	}
    }


}
