/*
 * Builds a DefendingGameTunables from one JSON object by reading its tokens from a JsonReader
 * itself, not by letting the serializer map the fields. ReadJson walks the object's properties,
 * matches each name against a fixed set, and hands the reader to JsonDeserializer helpers that
 * read that property's value. Unknown properties are skipped. Any field whose property is absent
 * keeps its default: null for the dictionary and arrays, 0 for the floats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZendaTro
{
	/// <summary>
	/// ReadJson is the only thing shown that fills these public fields. A new setting needs both a
	/// field and a case in its switch; without the case, its JSON property falls to the default
	/// branch and is skipped.
	/// </summary>
	public class DefendingGameTunables
	{
		public Dictionary<DifficultyLevel, float> ShotDistanceValues;

		public float DefendXMin;

		public float DefendXMax;

		public float DefendZMin_Off;

		public float DefendZMax_Off;

		public float DefendZMin_Def;

		public float DefendZMax_Def;

		public float PassReceiverOffset;

		public float PreCameraBlendTime;

		/// <summary>
		/// The float arrays are read as lists and then copied with ToArray, so each array's length
		/// is whatever the JSON array holds; nothing here checks it.
		/// </summary>
		public float[] PreCameraOffset;

		public float[] CameraOffset;

		public float[] CameraLookAtOffset;

		public float PostCameraBlendTime;

		public float[] PostCameraOffset;

		/// <summary>
		/// Example: {"DefendXMin": -5, "Extra": {"a": 1}, "DefendXMax": 5} gives DefendXMin -5 and
		/// DefendXMax 5. "Extra" is skipped whole, and every other field stays at its default.
		/// </summary>
		public static DefendingGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			DefendingGameTunables DefendingGameTunables = new DefendingGameTunables();
			// Read returns false at the end of input. The loop then stops and the partly filled
			// object is returned with no error.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Names are matched by an exact, case-sensitive compare. If a property appears
					// twice, the later value overwrites the earlier one.
					switch (reader.Value.ToString())
					{
					case "ShotDistanceValues":
						DefendingGameTunables.ShotDistanceValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, float>, DifficultyLevel, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "DefendXMin":
						DefendingGameTunables.DefendXMin = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefendXMax":
						DefendingGameTunables.DefendXMax = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefendZMin_Off":
						DefendingGameTunables.DefendZMin_Off = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefendZMax_Off":
						DefendingGameTunables.DefendZMax_Off = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefendZMin_Def":
						DefendingGameTunables.DefendZMin_Def = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefendZMax_Def":
						DefendingGameTunables.DefendZMax_Def = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PassReceiverOffset":
						DefendingGameTunables.PassReceiverOffset = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PreCameraBlendTime":
						DefendingGameTunables.PreCameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PreCameraOffset":
						DefendingGameTunables.PreCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "CameraOffset":
						DefendingGameTunables.CameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "CameraLookAtOffset":
						DefendingGameTunables.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "PostCameraBlendTime":
						DefendingGameTunables.PostCameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PostCameraOffset":
						DefendingGameTunables.PostCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					default:
						// Skip moves past the whole value of an unrecognised property, nested
						// objects included, so their EndObject tokens never reach the check below.
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// Any EndObject seen here ends this object. That holds only because each case
					// consumes its complete value before the loop reads on.
					break;
				}
			}
			return DefendingGameTunables;
		}
	}
}
