/*
 * Builds KickInterceptorGameTunables and the ShotZoneScenario objects nested in it from JSON. Both
 * types share the same loop: read tokens, switch on each property name, let JsonDeserializer
 * helpers read the value, skip unknown names, and stop at EndObject. Nested collections are built
 * by passing InstantiateMethod delegates down to the helpers. For ShotZoneScenarios the delegates
 * chain dictionary to list to ShotZoneScenario.ReadJson, so each scenario object is parsed by the
 * second class's own reader. Fields whose properties are absent stay null, 0 or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZendaTro
{
	/// <summary>
	/// ReadJson fills every public field. A setting without a matching case is skipped even if it
	/// is present in the JSON.
	/// </summary>
	public class KickInterceptorGameTunables
	{
		public float TimeBeforeEndToUpdateTutorialIndicators;

		public float TimeToSlowTime;

		public float TimeBetweenShots;

		/// <summary>
		/// The float arrays come from JSON lists copied with ToArray. Their length is taken from
		/// the data as it is and never checked here.
		/// </summary>
		public float[] TimeForBallSpeedHintByDifficulty;

		public float OutsideAngle;

		public float InsideAngle;

		public float InterceptorDistOffTargetPlane;

		public float KickerChaserDistance;

		public float DefenderToMarkSpacingMin;

		public float DefenderToMarkSpacingMax;

		public float ExtrasMinDistSide;

		public float ExtrasMaxDistSide;

		public float ExtrasMinDistBall;

		public float ExtrasMaxDistBall;

		public float HintTimeMin;

		public float HintTimeMax;

		public float HintTimeLength;

		public float EarlySwipeTime;

		public float[] KickerOffset;

		/// <summary>
		/// Two levels: per DifficultyLevel, a SortedDictionary that keeps its BallSpeed keys in
		/// ascending order of the enum's underlying value, mapping each speed to an int.
		/// </summary>
		public Dictionary<DifficultyLevel, SortedDictionary<BallSpeed, int>> ShotSpeedWeights;

		public Dictionary<BallSpeed, float> ShotSpeeds;

		/// <summary>
		/// Per DifficultyLevel, a list of ShotZoneScenario objects, each parsed by
		/// ShotZoneScenario.ReadJson through the delegate chain in the ShotZoneScenarios case.
		/// </summary>
		public Dictionary<DifficultyLevel, List<ShotZoneScenario>> ShotZoneScenarios;

		public Dictionary<DifficultyLevel, bool> KnowBallSpeed;

		/// <summary>
		/// Example: {"TimeBetweenShots": 2, "Unknown": [1, 2]} sets TimeBetweenShots to 2 and skips
		/// the whole "Unknown" array. Reaching the end of input before EndObject returns what has
		/// been read so far.
		/// </summary>
		public static KickInterceptorGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			KickInterceptorGameTunables KickInterceptorGameTunables = new KickInterceptorGameTunables();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Exact, case-sensitive match. A repeated property overwrites the earlier
					// value.
					switch (reader.Value.ToString())
					{
					case "TimeBeforeEndToUpdateTutorialIndicators":
						KickInterceptorGameTunables.TimeBeforeEndToUpdateTutorialIndicators = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TimeToSlowTime":
						KickInterceptorGameTunables.TimeToSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TimeBetweenShots":
						KickInterceptorGameTunables.TimeBetweenShots = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "TimeForBallSpeedHintByDifficulty":
						KickInterceptorGameTunables.TimeForBallSpeedHintByDifficulty = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "OutsideAngle":
						KickInterceptorGameTunables.OutsideAngle = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "InsideAngle":
						KickInterceptorGameTunables.InsideAngle = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "InterceptorDistOffTargetPlane":
						KickInterceptorGameTunables.InterceptorDistOffTargetPlane = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "KickerChaserDistance":
						KickInterceptorGameTunables.KickerChaserDistance = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderToMarkSpacingMin":
						KickInterceptorGameTunables.DefenderToMarkSpacingMin = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "DefenderToMarkSpacingMax":
						KickInterceptorGameTunables.DefenderToMarkSpacingMax = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMinDistSide":
						KickInterceptorGameTunables.ExtrasMinDistSide = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMaxDistSide":
						KickInterceptorGameTunables.ExtrasMaxDistSide = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMinDistBall":
						KickInterceptorGameTunables.ExtrasMinDistBall = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "ExtrasMaxDistBall":
						KickInterceptorGameTunables.ExtrasMaxDistBall = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "HintTimeMin":
						KickInterceptorGameTunables.HintTimeMin = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "HintTimeMax":
						KickInterceptorGameTunables.HintTimeMax = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "HintTimeLength":
						KickInterceptorGameTunables.HintTimeLength = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "EarlySwipeTime":
						KickInterceptorGameTunables.EarlySwipeTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "KickerOffset":
						KickInterceptorGameTunables.KickerOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer, null).ToArray<float>();
						break;
					case "ShotSpeedWeights":
					{
						// This delegate is handed to the outer dictionary helper as the builder
						// for each value, which here is itself a dictionary.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<BallSpeed, int>, BallSpeed, int>(r, o, e, s, null);
						};
						KickInterceptorGameTunables.ShotSpeedWeights = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, SortedDictionary<BallSpeed, int>>, DifficultyLevel, SortedDictionary<BallSpeed, int>>(reader, objectType, existingValue, serializer, instantiateLambda);
						break;
					}
					case "ShotSpeeds":
						KickInterceptorGameTunables.ShotSpeeds = JsonDeserializer.DeserializeDictionaryType<Dictionary<BallSpeed, float>, BallSpeed, float>(reader, objectType, existingValue, serializer, null);
						break;
					case "ShotZoneScenarios":
					{
						// Innermost step: builds a single ShotZoneScenario from the reader's
						// current position.
						JsonDeserializer.InstantiateMethod instantiateLambda = delegate(JsonReader ri, Type oi, object ei, JsonSerializer si)
						{
							return ShotZoneScenario.ReadJson(ri, oi, ei, si);
						};
						// Middle step: builds a list whose element builder is the delegate above,
						// so each array element is parsed as a ShotZoneScenario.
						JsonDeserializer.InstantiateMethod instantiateLambda2 = delegate(JsonReader r, Type o, object e, JsonSerializer s)
						{
							return JsonDeserializer.DeserializeList<ShotZoneScenario>(r, o, e, s, instantiateLambda);
						};
						KickInterceptorGameTunables.ShotZoneScenarios = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, List<ShotZoneScenario>>, DifficultyLevel, List<ShotZoneScenario>>(reader, objectType, existingValue, serializer, instantiateLambda2);
						break;
					}
					case "KnowBallSpeed":
						KickInterceptorGameTunables.KnowBallSpeed = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, bool>, DifficultyLevel, bool>(reader, objectType, existingValue, serializer, null);
						break;
					default:
						// Skip consumes the unknown property's entire value, nested tokens
						// included, so no nested EndObject can end this loop early.
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// Stops at the first EndObject seen here. This relies on every case having
					// consumed its full value.
					break;
				}
			}
			return KickInterceptorGameTunables;
		}
	}

	/// <summary>
	/// Holds one list of bools. Its reader follows the same pattern and is reached through the
	/// delegates in the ShotZoneScenarios case.
	/// </summary>
	public class ShotZoneScenario
	{
		public List<bool> ActiveShotZones;

		public static ShotZoneScenario ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ShotZoneScenario ShotZoneScenario = new ShotZoneScenario();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
					case "ActiveShotZones":
						// Elements are read as plain bools with no builder. The list keeps the
						// order of the JSON array.
						ShotZoneScenario.ActiveShotZones = JsonDeserializer.DeserializeList<bool>(reader, objectType, existingValue, serializer, null);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// Ends this scenario object, so the list helper that called ReadJson can go on
					// to the next element.
					break;
				}
			}
			return ShotZoneScenario;
		}
	}
}
