/*
 * Holds client display and timing settings and converts them to and from JSON through
 * ClientDisplayDataConverter. ReadJson starts from the defaults set by field initializers,
 * overwrites each field whose key appears, skips unknown keys, and hands Cards, PlayerInfo and
 * PlayModePrefabs to the readers in the ClientDisplay namespace. WriteJson emits every field in a
 * fixed order, writing most scalars directly and nested objects and byte lists through the
 * serializer. Each key WriteJson emits has a matching case in ReadJson, so written data reads
 * back; a new field needs a case in both methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro.ClientDisplay;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ZendaTro
{
	/// <summary>
	/// Handles deserialization of the ClientDisplayData object 
	/// </summary>
	[JsonConverter(typeof(ClientDisplayDataConverter))]
    public class ClientDisplayData
    {
		/// <summary>
		/// These initializer values stay in place for any key the JSON omits; reading an empty
		/// object keeps every one of them.
		/// </summary>
		public int MaximumCards = 22;

		public int ComebackTime = 86400;
		public int BeforeQuickMatchEnds = 3600;
		public int CombineNotificationTime = 43200;
		public int TrainNotificationTime = 28800;
		public int TimedOfferNotificationTime = 7200;

		public float TransactionSyncTimeSeconds = 60.0f;
		public int TransactionSyncMinTransforms = 1;

		public Cards Cards = null;
		public ClientDisplay.PlayerInfo PlayerInfo = null;
		public PlayModePrefabData PlayModePrefabs = null;
		public List<byte> FusionDefaultGlow = null;
		public List<byte> FusionPositionBonusGlow = null;
		public List<byte> BreadcrumbDefaultColor = null;
		public List<byte> BreadcrumbHighlightColor = null;
		public List<byte> BreadcrumbBadgeColor = null;
		public float BreadcrumbDefaultScale = 1f;
		public float BreadcrumbBadgeScale = 1f;
		public bool BreadcrumbHaptics = false; 

		public bool ShowPushNotificationPermissionPrompt = false;

		/// <summary>
		/// Declared as a byte, so ReadJson reads it through DeserializeValue&lt;byte&gt; and
		/// WriteJson writes it as a plain integer.
		/// </summary>
		public byte ShowBadges = 1;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static ClientDisplayData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Coming from the converter, the reader already sits on this value's first token, so a
			// JSON null is caught before any object is built.
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var clientDisplayData = new ClientDisplayData();
			// The first Read moves past StartObject to the first key. The loop stops at this
			// object's own EndObject only if every nested reader leaves the reader on its value's
			// last token.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "MaximumCards":
							clientDisplayData.MaximumCards = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "ComebackTime":
							clientDisplayData.ComebackTime = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "BeforeQuickMatchEnds":
							clientDisplayData.BeforeQuickMatchEnds = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "TransactionSyncTimeSeconds":
							clientDisplayData.TransactionSyncTimeSeconds = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TransactionSyncMinTransforms":
							clientDisplayData.TransactionSyncMinTransforms = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "ShowBadges":
							clientDisplayData.ShowBadges = JsonDeserializer.DeserializeValue<byte>(reader);
							break;
						case "Cards":
							// Cards here binds to the type ZendaTro.ClientDisplay.Cards, not to
							// the field of the same name: C# resolves a static member access
							// through a name that is both a field and its type to the type.
							clientDisplayData.Cards = Cards.ReadJson(reader, objectType, existingValue, serializer);
							break;
						case "PlayerInfo":
							// Like the Cards and PlayModePrefabData readers, this one moves to the
							// value and returns null for a JSON null.
							clientDisplayData.PlayerInfo = ClientDisplay.PlayerInfo.ReadJson(reader, objectType, existingValue, serializer);
							break;
						case "PlayModePrefabs":
							clientDisplayData.PlayModePrefabs = PlayModePrefabData.ReadJson(reader, objectType, existingValue, serializer);
							break;
						case "FusionDefaultGlow":
							clientDisplayData.FusionDefaultGlow = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "FusionPositionBonusGlow":
							clientDisplayData.FusionPositionBonusGlow = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "CombineNotificationTime":
							clientDisplayData.CombineNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "TrainNotificationTime":
							clientDisplayData.TrainNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "TimedOfferNotificationTime":
							clientDisplayData.TimedOfferNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "BreadcrumbDefaultColor":
							clientDisplayData.BreadcrumbDefaultColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "BreadcrumbHighlightColor":
							clientDisplayData.BreadcrumbHighlightColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "BreadcrumbBadgeColor":
							clientDisplayData.BreadcrumbBadgeColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "BreadcrumbDefaultScale":
							clientDisplayData.BreadcrumbDefaultScale = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "BreadcrumbBadgeScale":
							clientDisplayData.BreadcrumbBadgeScale = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "BreadcrumbHaptics":
							clientDisplayData.BreadcrumbHaptics = JsonDeserializer.DeserializeValue<bool>(reader);
							break;
						case "ShowPushNotificationPermissionPrompt":
							clientDisplayData.ShowPushNotificationPermissionPrompt = JsonDeserializer.DeserializeValue<bool>(reader);
							break;
						// Unknown keys are skipped together with their whole value, so extra keys
						// do not stop parsing.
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
			return clientDisplayData;
		}

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="value"></param>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null object becomes JSON null, which ReadJson turns back into null.
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			var clientDisplayData = (ClientDisplayData)value;
			writer.WriteStartObject();

			// Scalars go straight to the writer. Their order differs from ReadJson's cases, which
			// match by name, so order has no effect on reading.
			writer.WritePropertyName("MaximumCards");
			writer.WriteValue(clientDisplayData.MaximumCards);

			writer.WritePropertyName("ComebackTime");
			writer.WriteValue(clientDisplayData.ComebackTime);

			writer.WritePropertyName("CombineNotificationTime");
			writer.WriteValue(clientDisplayData.CombineNotificationTime);

			writer.WritePropertyName("TrainNotificationTime");
			writer.WriteValue(clientDisplayData.TrainNotificationTime);

			writer.WritePropertyName("TimedOfferNotificationTime");
			writer.WriteValue(clientDisplayData.TimedOfferNotificationTime);

			writer.WritePropertyName("BeforeQuickMatchEnds");
			writer.WriteValue(clientDisplayData.BeforeQuickMatchEnds);

			writer.WritePropertyName("TransactionSyncTimeSeconds");
			// Written through the float overload, so a whole number such as 60 can appear with a
			// decimal point; ReadJson reads it back as a float either way.
			writer.WriteValue(clientDisplayData.TransactionSyncTimeSeconds);

			writer.WritePropertyName("TransactionSyncMinTransforms");
			writer.WriteValue(clientDisplayData.TransactionSyncMinTransforms);

			writer.WritePropertyName("ShowBadges");
			writer.WriteValue(clientDisplayData.ShowBadges);

			writer.WritePropertyName("Cards");
			// Nested objects and byte lists go through serializer.Serialize, so their JSON form
			// depends on how the serializer handles those types, and it must stay readable by the
			// Cards, PlayerInfo, PlayModePrefabData and list readers in ReadJson. A null value is
			// written as JSON null.
			serializer.Serialize(writer, clientDisplayData.Cards);
			
			writer.WritePropertyName("PlayerInfo");
			serializer.Serialize(writer, clientDisplayData.PlayerInfo);
			
			writer.WritePropertyName("PlayModePrefabs");
			serializer.Serialize(writer, clientDisplayData.PlayModePrefabs);
			
			writer.WritePropertyName("FusionDefaultGlow");
			serializer.Serialize(writer, clientDisplayData.FusionDefaultGlow);
			
			writer.WritePropertyName("FusionPositionBonusGlow");
			serializer.Serialize(writer, clientDisplayData.FusionPositionBonusGlow);

			writer.WritePropertyName("BreadcrumbDefaultColor");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbDefaultColor);

			writer.WritePropertyName("BreadcrumbHighlightColor");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbHighlightColor);

			writer.WritePropertyName("BreadcrumbBadgeColor");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbBadgeColor);

			// These scalars go through the serializer, not WriteValue; unless a converter is
			// registered for float or bool, the output is the same plain number or boolean.
			writer.WritePropertyName("BreadcrumbDefaultScale");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbDefaultScale);

			writer.WritePropertyName("BreadcrumbBadgeScale");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbBadgeScale);

			writer.WritePropertyName("BreadcrumbHaptics");
			serializer.Serialize(writer, clientDisplayData.BreadcrumbHaptics);

			writer.WritePropertyName("ShowPushNotificationPermissionPrompt");
			serializer.Serialize(writer, clientDisplayData.ShowPushNotificationPermissionPrompt);

			writer.WriteEndObject();
		}
	}

	public class ClientDisplayDataConverter : JsonConverter
	{
		override public void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			ClientDisplayData.WriteJson(writer, value, serializer);
		}

		override public object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ClientDisplayData.ReadJson(reader, objectType, existingValue, serializer);
		}

		override public bool CanConvert(System.Type objectType)
		{
			// Accepts ClientDisplayData and any type derived from it.
			return typeof(ClientDisplayData).IsAssignableFrom(objectType);
		}
	}
}
