/*
 * Reads and writes the per-platform asset bundle listing. AssetBundleData maps each Platform to a
 * list of VersionedAssetBundleInfo, each pairing an AssetBundleInfo (CRC and MD5 values) with
 * ClientVersionCriteria. AssetBundleDataConverter routes Json.NET to the static ReadJson and
 * WriteJson on AssetBundleData. Reading descends through the nested ReadJson methods, which share
 * one loop pattern: dispatch on property name, skip unknown properties, stop at the first
 * EndObject.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using dortelor.tech;

namespace ZendaTro
{
	[JsonConverter( typeof(AssetBundleDataConverter) )]
	public class AssetBundleData
	{
		/// <summary>
		/// Left null when the JSON lacks the property, since nothing else initialises it.
		/// </summary>
		public Dictionary<Platform, List<VersionedAssetBundleInfo> > AssetBundles;

        /// <summary>
        /// A JSON null yields null. Otherwise the reader is walked up to the closing EndObject, and
        /// AssetBundles stays null if the property is absent.
        /// </summary>
        public static AssetBundleData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            AssetBundleData data = new AssetBundleData();
    		while (reader.Read())
    		{
    			if (reader.TokenType == JsonToken.PropertyName)
    			{
    				switch (reader.Value.ToString())
    				{
    				case "AssetBundles":
                        // Builds each platform's list element by element with
                        // VersionedAssetBundleInfo.ReadJson.
                        JsonDeserializer.InstantiateMethod im = ( r, o, e, s ) =>
                        {
                            return JsonDeserializer.DeserializeList<VersionedAssetBundleInfo>( r, o, e, s, (r1,o1,e1,s1) =>{ return VersionedAssetBundleInfo.ReadJson(r1,o1,e1,s1);} );
                        };

                        data.AssetBundles = JsonDeserializer.DeserializeDictionaryType<Dictionary<Platform, List<VersionedAssetBundleInfo>>, Platform, List<VersionedAssetBundleInfo>>(reader, objectType, existingValue, serializer, im );

						break;
					default:
						reader.Skip();
						break;
					}
				}
                else if (reader.TokenType == JsonToken.EndObject)
					break;
			}
            return data;
        }

        //==================
        // Serialization
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var val = (AssetBundleData)value;

            writer.WriteStartObject();

            writer.WritePropertyName("AssetBundles");
            serializer.Serialize(writer, val.AssetBundles);

            writer.WriteEndObject();
        }
    }

	public class AssetBundleDataConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            AssetBundleData.WriteJson(writer, value, serializer);
		}

		/// <summary>
		/// Always builds a plain AssetBundleData, whatever objectType names.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
            return AssetBundleData.ReadJson(reader, objectType, existingValue, serializer);
		}

		/// <summary>
		/// IsAssignableFrom makes the converter claim AssetBundleData and any type derived from it.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return typeof(AssetBundleData).IsAssignableFrom(objectType);
		}
	}

    public class AssetBundleInfo
    {
        public uint CRC;
        public string MD5;

        public AssetBundleInfo() 
        {
        }

        public AssetBundleInfo(uint CRC, string MD5)
        {
            this.CRC = CRC;
            this.MD5 = MD5;
        }

        /// <summary>
        /// Missing properties leave CRC at 0 and MD5 at null. Each field is read with
        /// DeserializeValue from the value that follows its name.
        /// </summary>
        public static AssetBundleInfo ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
        {
            AssetBundleInfo data = new AssetBundleInfo();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "CRC":
                            data.CRC = JsonDeserializer.DeserializeValue<UInt32>(reader);
                            break;

                        case "MD5":
                            data.MD5 = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }
            return data;
        }

    }

    /// <summary>
    /// Holds one AssetBundleInfo per Platform, enumerated in key order.
    /// </summary>
    public class AssetBundleInfoPlatformDict : SortedDictionary<Platform, AssetBundleInfo> {}

    public class VersionedAssetBundleInfo
    {
        public AssetBundleInfo AssetBundleInfo;
        public ClientVersionCriteria ClientVersionCriteria;

        public VersionedAssetBundleInfo()  { }

        /// <summary>
        /// Delegates each nested object to its own type's ReadJson with the same reader. That call
        /// must stop at the nested object's EndObject, so that this loop's EndObject check sees
        /// only its own closing brace.
        /// </summary>
        public static VersionedAssetBundleInfo ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            VersionedAssetBundleInfo data = new VersionedAssetBundleInfo();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "AssetBundleInfo":
                            data.AssetBundleInfo = ZendaTro.AssetBundleInfo.ReadJson( reader, objectType, existingValue, serializer );
                            break;
                        
                        case "ClientVersionCriteria":
                            data.ClientVersionCriteria = ZendaTro.ClientVersionCriteria.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }

            return data;
        }
    }
}
