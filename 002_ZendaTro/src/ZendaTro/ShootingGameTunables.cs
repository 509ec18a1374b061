/*
 * Builds a ShootingGameTunables from one JSON object. ReadJson matches property names exactly and
 * reads three enum-keyed float dictionaries through JsonDeserializer. It skips unknown properties
 * and leaves missing ones null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
	public class ShootingGameTunables
	{
		public Dictionary<ShotAngles, float> ShotAngleValues;

		public Dictionary<ShotDistances, float> ShotDistanceValues;

		public Dictionary<ShotDistances, float> ShotSpeeds;

		/// <summary>
		/// Stops at the first EndObject, or returns the partial object if input ends first. A
		/// repeated property overwrites the earlier value.
		/// </summary>
		public static ShootingGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ShootingGameTunables ShootingGameTunables = new ShootingGameTunables();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
					case "ShotAngleValues":
						ShootingGameTunables.ShotAngleValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotAngles, float>, ShotAngles, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotDistanceValues":
						ShootingGameTunables.ShotDistanceValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotSpeeds":
						ShootingGameTunables.ShotSpeeds = JsonDeserializer.DeserializeDictionaryType<Dictionary<ShotDistances, float>, ShotDistances, float>(reader, objectType, existingValue, serializer, null);
						break;
					default:
						// Skip consumes the unknown value with all its nested tokens, so a nested
						// EndObject cannot stop the loop early.
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return ShootingGameTunables;
		}
	}
}
