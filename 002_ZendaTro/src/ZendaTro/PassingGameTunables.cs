/*
 * Builds a PassingGameTunables from one JSON object. ReadJson reads the properties one at a time,
 * matches each name, and lets JsonDeserializer read the value. Dictionaries keyed by ShotDistances
 * or ShotAngles take float values and need no builder delegate. Unknown properties are skipped.
 * Missing ones leave fields null or 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
	/// <summary>
	/// ReadJson fills these public fields. A field with no case in its switch is never set, and its
	/// JSON property is skipped.
	/// </summary>
	public class PassingGameTunables
	{
		/// <summary>
		/// Keyed by ShotDistances. Nothing here checks that every enum value has an entry, so a
		/// lookup for a missing key fails at runtime.
		/// </summary>
		public Dictionary<ShotDistances, float> ReceiverOffsetSide;

		public float ReceiverOffsetBack;

		public Dictionary<ShotDistances, float> DefenderOffsetSide;

		public Dictionary<ShotAngles, float> ShotAngleValues;

		public Dictionary<ShotDistances, float> ShotDistanceValues;

		public Dictionary<ShotDistances, float> ShotSpeeds;

		public float PassXMin;

		public float PassXMax;

		public float PassZMin_Def;

		public float PassZMax_Def;

		public float PassZMin_Off;

		public float PassZMax_Off;

		public Dictionary<ShotDistances, float> MaxInterceptSpeed;

		/// <summary>
		/// Example: {"PassXMin": -3, "ShotSpeeds": {...}, "Other": 1} sets PassXMin and ShotSpeeds,
		/// skips "Other", and leaves every other field at its default. End of input before
		/// EndObject returns the partial object.
		/// </summary>
		public static PassingGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			PassingGameTunables PassingGameTunables = new PassingGameTunables();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Exact, case-sensitive match. A repeated property overwrites the earlier
					// value.
					switch (reader.Value.ToString())
					{
					case "ReceiverOffsetSide":
						PassingGameTunables.ReceiverOffsetSide = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ReceiverOffsetBack":
						PassingGameTunables.ReceiverOffsetBack = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderOffsetSide":
						PassingGameTunables.DefenderOffsetSide = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotAngleValues":
						PassingGameTunables.ShotAngleValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotAngles, float>, ShotAngles, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotDistanceValues":
						PassingGameTunables.ShotDistanceValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotSpeeds":
						PassingGameTunables.ShotSpeeds = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "PassXMin":
						PassingGameTunables.PassXMin = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassXMax":
						PassingGameTunables.PassXMax = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassZMin_Def":
						PassingGameTunables.PassZMin_Def = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassZMax_Def":
						PassingGameTunables.PassZMax_Def = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassZMin_Off":
						PassingGameTunables.PassZMin_Off = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassZMax_Off":
						PassingGameTunables.PassZMax_Off = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "MaxInterceptSpeed":
						PassingGameTunables.MaxInterceptSpeed = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					default:
						// Skip consumes the entire unknown value, so nested EndObject tokens never
						// reach the check below.
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject seen here ends this object. This relies on each case
					// reading its full value.
					break;
				}
			}
			return PassingGameTunables;
		}
	}
}
