/*
 * Builds a KickingGameTunables from one JSON object. ReadJson streams the object's properties,
 * matches each name in a switch, and passes the reader to JsonDeserializer helpers for the value.
 * Plain values and float arrays are read directly. Nested dictionaries and lists get
 * InstantiateMethod delegates that build the inner collections; for DefendingScenarios, two
 * delegates are chained. Unknown properties are skipped. Absent properties leave fields at their
 * defaults: null for arrays and collections, 0 for floats, false for the bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZendaTro
{
	/// <summary>
	/// ReadJson fills the public fields. A field without a case in its switch is never set from
	/// JSON; its property is skipped.
	/// </summary>
	public class KickingGameTunables
	{
		/// <summary>
		/// Every float[] here is a JSON list copied with ToArray. Its length comes from the data
		/// and is not checked.
		/// </summary>
		public float[] ChanceToWinOnGoodAction;

		public bool NickingTargetCountsAsHit;

		public float[] TimerTotalTime;

		public float TimerFlashTime;

		public float TimeToTravelIntoScenario;

		public float TimeToSlowTime;

		public float LowHeightKick;

		public float HighHeightKick;

		public float MaxCurveForce;

		public float BallPastTargetCutOff;

		public float MinSwipeSpeedCrossThreshold;

		public float DefenderSpacing;

		public float DefenderWallDist;

		public float DefenderToMarkSpacingMin;

		public float DefenderToMarkSpacingMax;

		public float ExtrasMinDistSide;

		public float ExtrasMaxDistSide;

		public float ExtrasMinDistBall;

		public float ExtrasMaxDistBall;

		public float[] KickerOffset;

		public float[] CameraOffset;

		public float[] CameraLookAtOffset;

		public float PreCameraBlendTime;

		public float[] PreCameraOffset;

		public float[] TargetScales;

		public float[] TargetVanishChance;

		public float TargetWhenToVanish;

		/// <summary>
		/// Keyed by string, each value a list of floats. TargetColorRanges below has the same shape
		/// and is read the same way.
		/// </summary>
		public Dictionary<string, List<float>> TargetColors;

		public Dictionary<string, List<float>> TargetColorRanges;

		/// <summary>
		/// Per DifficultyLevel, a list of ints. Nothing here checks how many entries the list has.
		/// </summary>
		public Dictionary<DifficultyLevel, List<int>> WindStrengthRange;

		public float[] WindChance;

		/// <summary>
		/// Three levels: string key, then a list, then in each list element a string-to-float
		/// dictionary.
		/// </summary>
		public Dictionary<string, List<Dictionary<string, float>>> DefendingScenarios;

		/// <summary>
		/// The inner SortedDictionary keeps its string keys in the order of the default string
		/// comparer, whatever order the JSON lists them in.
		/// </summary>
		public Dictionary<DifficultyLevel, SortedDictionary<string, int>> DefenderDifficultyTuning;

		/// <summary>
		/// Inner keys are ShotAngles enum values, kept in ascending order of their underlying
		/// values. ShotDistance below does the same with ShotDistances.
		/// </summary>
		public Dictionary<DifficultyLevel, SortedDictionary<ShotAngles, int>> ShotAngle;

		public Dictionary<DifficultyLevel, SortedDictionary<ShotDistances, int>> ShotDistance;

		/// <summary>
		/// Example: {"NickingTargetCountsAsHit": true, "WindChance": [0.1, 0.5], "Foo": {}} sets
		/// the bool, makes a two-element WindChance array, and skips "Foo". Every other field keeps
		/// its default.
		/// </summary>
		public static KickingGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			KickingGameTunables KickingGameTunables = new KickingGameTunables();
			// If input runs out before an EndObject, Read returns false and the partly filled
			// object is returned.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Exact, case-sensitive match. The order of the cases does not matter, and a
					// repeated property overwrites the earlier value.
					switch (reader.Value.ToString())
					{
					case "ChanceToWinOnGoodAction":
						KickingGameTunables.ChanceToWinOnGoodAction = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "NickingTargetCountsAsHit":
						KickingGameTunables.NickingTargetCountsAsHit = JsonDeserializer.DeserializeValue<bool>(reader);
						break;
					case "TimerTotalTime":
						KickingGameTunables.TimerTotalTime = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "TimeToTravelIntoScenario":
						KickingGameTunables.TimeToTravelIntoScenario = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TimerFlashTime":
						KickingGameTunables.TimerFlashTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TimeToSlowTime":
						KickingGameTunables.TimeToSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "LowHeightKick":
						KickingGameTunables.LowHeightKick = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "HighHeightKick":
						KickingGameTunables.HighHeightKick = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "MaxCurveForce":
						KickingGameTunables.MaxCurveForce = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "BallPastTargetCutOff":
						KickingGameTunables.BallPastTargetCutOff = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "MinSwipeSpeedCrossThreshold":
						KickingGameTunables.MinSwipeSpeedCrossThreshold = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderSpacing":
						KickingGameTunables.DefenderSpacing = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderWallDist":
						KickingGameTunables.DefenderWallDist = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderToMarkSpacingMin":
						KickingGameTunables.DefenderToMarkSpacingMin = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderToMarkSpacingMax":
						KickingGameTunables.DefenderToMarkSpacingMax = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMinDistSide":
						KickingGameTunables.ExtrasMinDistSide = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMaxDistSide":
						KickingGameTunables.ExtrasMaxDistSide = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMinDistBall":
						KickingGameTunables.ExtrasMinDistBall = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMaxDistBall":
						KickingGameTunables.ExtrasMaxDistBall = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "KickerOffset":
						KickingGameTunables.KickerOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "CameraOffset":
						KickingGameTunables.CameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "CameraLookAtOffset":
						KickingGameTunables.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "PreCameraBlendTime":
						KickingGameTunables.PreCameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "PreCameraOffset":
						KickingGameTunables.PreCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "TargetScales":
						KickingGameTunables.TargetScales = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "TargetVanishChance":
						KickingGameTunables.TargetVanishChance = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "TargetWhenToVanish":
						KickingGameTunables.TargetWhenToVanish = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TargetColors":
					{
						// Builds each dictionary value as a list of floats. The outer helper calls
						// it once per key.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeList<float>(r, o, e, s, null);
						};
						KickingGameTunables.TargetColors = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<float>>, string, List<float>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "TargetColorRanges":
					{
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeList<float>(r, o, e, s, null);
						};
						KickingGameTunables.TargetColorRanges = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<float>>, string, List<float>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "WindStrengthRange":
					{
						// Builds each DifficultyLevel's value as a list of ints.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeList<int>(r, o, e, s, null);
						};
						KickingGameTunables.WindStrengthRange = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, List<int>>, DifficultyLevel, List<int>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "WindChance":
						KickingGameTunables.WindChance = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "DefendingScenarios":
					{
						// Innermost builder: reads one string-to-float dictionary, one per list
						// element.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader ri, Type oi, object ei, JsonSerializer si)
						{
							return JsonDeserializer.DeserializeDictionaryType<Dictionary<string, float>, string, float>(ri, oi, ei, si, null);
						};
						// Middle builder: reads a list whose elements are made by the delegate
						// above. The outer dictionary helper calls it once per string key.
						JsonDeserializer.InstantiateMethod instantiateLambda2 = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeList<Dictionary<string, float>>(r, o, e, s, instantiateLambda);
						};
						KickingGameTunables.DefendingScenarios = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<Dictionary<string, float>>>, string, List<Dictionary<string, float>>>(reader, objectType, existingValue, serializer, instantiateLambda2);
						break;
					}
					case "DefenderDifficultyTuning":
					{
						// Builds each DifficultyLevel's value as a SortedDictionary of string to
						// int.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>(r, o, e, s, null);
						};
						KickingGameTunables.DefenderDifficultyTuning = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, SortedDictionary<string, int>>, DifficultyLevel, SortedDictionary<string, int>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "ShotAngle":
					{
						// Same pattern as DefenderDifficultyTuning, with ShotAngles keys.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<ShotAngles, int>, ShotAngles, int>(r, o, e, s, null);
						};
						KickingGameTunables.ShotAngle = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, SortedDictionary<ShotAngles, int>>, DifficultyLevel, SortedDictionary<ShotAngles, int>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "ShotDistance":
					{
						// Same pattern, with ShotDistances keys.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<ShotDistances, int>, ShotDistances, int>(r, o, e, s, null);
						};
						KickingGameTunables.ShotDistance = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, SortedDictionary<ShotDistances, int>>, DifficultyLevel, SortedDictionary<ShotDistances, int>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					default:
						// Skip consumes the whole value of an unknown property, nested tokens
						// included, so a nested EndObject cannot end this loop.
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject seen here ends this object. That is correct only while
					// every case reads its complete value.
					break;
				}
			}
			return KickingGameTunables;
		}
	}
}
