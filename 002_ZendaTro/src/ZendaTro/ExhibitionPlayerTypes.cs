/*
 * Reads exhibition player-type tuning from JSON by hand, four levels deep. ExhibitionPlayerTypes
 * maps each PlayerRole to an ExhibitionPlayerType, which maps names to ExhibitionPlayerTypeData,
 * which holds a rank and a map from SkillTypes to ExhibitionSkillsData with a level range. Each
 * level's ReadJson uses the same loop and hands its nested dictionary to
 * JsonDeserializer.DeserializeDictionaryType together with the next level's ReadJson. Only the top
 * level is attached to Json.NET, through ExhibitionPlayerTypesConverter; writing emits just its
 * playerTypes property through the serializer.
 */
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    public class ExhibitionSkillsData
    {
        public RandomExtensions.RandomRange<int> levelRange;

        /// <summary>
        /// Reads one object's properties until its closing token. Each Read advances the reader, a
        /// known property name triggers the matching field reader, any other name is skipped along
        /// with its whole value, and EndObject ends the loop. A field absent from the JSON stays at
        /// its default, null here, and if a name appears twice the later value wins. Name matching
        /// is case-sensitive, so "LevelRange" would be skipped.
        /// </summary>
        public static ExhibitionSkillsData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var temp = new ExhibitionSkillsData();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "levelRange":
                            temp.levelRange = RandomExtensions.RandomRange<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        default:
                            // Skip on a property name moves past its value, including any nested
                            // objects or arrays, so the next Read lands on the following property.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // Stopping on EndObject leaves the reader on this object's closing brace,
                    // which lets the caller's own loop carry on with its next token.
                    break;
                }
            }

            return temp;
        }
    }

    public class ExhibitionPlayerTypeData
    {
        public ItemRank rank;
        public Dictionary<SkillTypes, ExhibitionSkillsData> skills;
        
        public static ExhibitionPlayerTypeData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var temp = new ExhibitionPlayerTypeData();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "rank":
                            temp.rank = JsonDeserializer.DeserializeValue<ItemRank>(reader);
                            break;
                        case "skills":
                            // The skill dictionary is filled by passing
                            // ExhibitionSkillsData.ReadJson as the per-value reader, so skill
                            // entries follow the same property rules as above.
                            temp.skills = JsonDeserializer.DeserializeDictionaryType<Dictionary<SkillTypes, ExhibitionSkillsData>, SkillTypes, ExhibitionSkillsData>(reader, objectType, existingValue, serializer, ExhibitionSkillsData.ReadJson);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return temp;
        }
    }

    public class ExhibitionPlayerType
    {
        public Dictionary<string, ExhibitionPlayerTypeData> playerTypeData;

        public static ExhibitionPlayerType ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var temp = new ExhibitionPlayerType();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "playerTypeData":
                            temp.playerTypeData = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, ExhibitionPlayerTypeData>, string, ExhibitionPlayerTypeData>(reader, objectType, existingValue, serializer, ExhibitionPlayerTypeData.ReadJson);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return temp;
        }
    }

    /// <summary>
    /// The attribute makes Json.NET route reads and writes of this type to
    /// ExhibitionPlayerTypesConverter.
    /// </summary>
    [JsonConverter(typeof(ExhibitionPlayerTypesConverter))]
    public class ExhibitionPlayerTypes
    {
        public Dictionary<PlayerRole, ExhibitionPlayerType> playerTypes;

        public static ExhibitionPlayerTypes ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var temp = new ExhibitionPlayerTypes();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "playerTypes":
                            temp.playerTypes = JsonDeserializer.DeserializeDictionaryType<Dictionary<PlayerRole, ExhibitionPlayerType>, PlayerRole, ExhibitionPlayerType>(reader, objectType, existingValue, serializer, ExhibitionPlayerType.ReadJson);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return temp;
        }
        
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Null is written as a JSON null token instead of an object.
            if(value == null)
            {
                writer.WriteNull();
                return;
            }

            ExhibitionPlayerTypes exhibitionPlayerTypes = (ExhibitionPlayerTypes)value;

            writer.WriteStartObject();
            writer.WritePropertyName("playerTypes");
            // The inner dictionary is handed to the serializer, which picks how its keys and
            // values are written.
            serializer.Serialize(writer, exhibitionPlayerTypes.playerTypes);
            writer.WriteEndObject();
        }
    }

    public class ExhibitionPlayerTypesConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ExhibitionPlayerTypes.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ExhibitionPlayerTypes.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(System.Type objectType)
        {
            // IsAssignableFrom also accepts types derived from ExhibitionPlayerTypes, not only the
            // class itself.
            return typeof(ExhibitionPlayerTypes).IsAssignableFrom(objectType);
        }
    }
}
