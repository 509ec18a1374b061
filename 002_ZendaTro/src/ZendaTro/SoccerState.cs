/*
 * Reads and writes a match's interactive moments and exhibition team settings as JSON by hand.
 * MatchInteractiveMomentData carries a JsonConverter attribute, so Json.NET routes it through
 * MatchInteractiveMomentDataConverter, which forwards to the class's static ReadJson and
 * WriteJson. InteractiveMoments reads a list by calling that same ReadJson for each element. Each
 * reader walks property tokens, fills known fields, skips unknown ones and returns at the object's
 * EndObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    [JsonConverter(typeof(MatchInteractiveMomentDataConverter))]
    public class MatchInteractiveMomentData
    {
        public SoccerStates moment ;
        /// <summary>
        /// An empty string means "no tutorial": the writer leaves out empty strings, and the reader
        /// keeps them empty when they are absent.
        /// </summary>
        public string tutorial = string.Empty;
        public string followUpTutorial = string.Empty;



        public static MatchInteractiveMomentData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null object before any further token is consumed.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var obj = new MatchInteractiveMomentData();


            // Returns at the first EndObject reached; if the input ends first, the partly filled
            // object is returned.
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch (reader.Value.ToString())
                            {
                                case "moment": obj.moment = JsonDeserializer.DeserializeValue<SoccerStates>(reader); break;
                                case "tutorial": obj.tutorial = JsonDeserializer.DeserializeValue<string>(reader);break;
                                case "followUpTutorial": obj.followUpTutorial = JsonDeserializer.DeserializeValue<string>(reader);break;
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
            var obj = (MatchInteractiveMomentData)value;
            writer.WriteStartObject();

            //always output
            writer.WritePropertyName("moment");
            // moment is written every time, as its enum name, even when it holds its default
            // value.
            writer.WriteValue(obj.moment.ToString());

            // The test is against string.Empty, so a null tutorial is still written, as a JSON
            // null.
            if (obj.tutorial != string.Empty)
            {
                writer.WritePropertyName("tutorial");
                writer.WriteValue(obj.tutorial);
            }
            if (obj.followUpTutorial != string.Empty)
            {
                writer.WritePropertyName("followUpTutorial");
                writer.WriteValue(obj.followUpTutorial);
            }

            writer.WriteEndObject();
        }
    }

    public class MatchInteractiveMomentDataConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            MatchInteractiveMomentData.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return MatchInteractiveMomentData.ReadJson(reader, objectType, existingValue, serializer);
        }

        /// <summary>
        /// Accepts MatchInteractiveMomentData and any type derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(MatchInteractiveMomentData).IsAssignableFrom(objectType);
        }
    }


    public class MatchExhibitionTeamData
    {
        public TeamTextureData optionalTeamTexture ;
        public int teamBaseSeed ;
        public string teamName ;
        public SortedDictionary<PlayerRole, string> exhibitionPlayerLevels ;

        /// <summary>
        /// Starts from an object whose fields are all null or 0, so absent properties stay that
        /// way. optionalTeamTexture is read by TeamTextureData.ReadJson with this call's arguments
        /// passed through, and the role-to-level map by the dictionary helper.
        /// </summary>
        public static MatchExhibitionTeamData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            MatchExhibitionTeamData obj = new MatchExhibitionTeamData();

            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            switch (reader.Value.ToString())
                            {
                                case "optionalTeamTexture": obj.optionalTeamTexture = TeamTextureData.ReadJson(reader, objectType, existingValue, serializer); break;
                                case "teamBaseSeed": obj.teamBaseSeed = JsonDeserializer.DeserializeValue<int>(reader); break;
                                case "teamName": obj.teamName = JsonDeserializer.DeserializeValue<string>(reader); break;
                                case "exhibitionPlayerLevels": obj.exhibitionPlayerLevels = ((JsonDeserializer.DeserializeDictionaryType<SortedDictionary<PlayerRole, string>, PlayerRole, string>(reader, objectType, existingValue, serializer))); break;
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

    }

    public class InteractiveMoments : List<MatchInteractiveMomentData>
    {
        /// <summary>
        /// Hands list reading to the helper, with MatchInteractiveMomentData.ReadJson as the
        /// element reader, so each entry is parsed the same way as a single moment.
        /// </summary>
        public static InteractiveMoments ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return   JsonDeserializer.DeserializeListType<InteractiveMoments, MatchInteractiveMomentData>(reader, objectType, existingValue, serializer, MatchInteractiveMomentData.ReadJson);
        }
    }

}
