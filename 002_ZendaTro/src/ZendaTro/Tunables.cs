/*
 * Turns tuning JSON into typed settings for mini-games and match flow. The goalie and corner-kick
 * classes parse their own fields by walking a JsonReader token by token, and leave any field the
 * JSON omits at its default. MatchFlowData holds match pacing, weights and scoring tables, with
 * small lookups over them. SwrveableTunables reads an object holding a base tuning block and can
 * merge into it the override block named by a version key before converting the result to the
 * tunable type. When writing, it emits only the base block.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro;
using dortelor.tech;

namespace ZendaTro
{
    using Debug = ZendaTro.Util.Debug;
    public class GoalieGameTunables
    {
        /// <summary>
        /// Keyed by difficulty and filled by the dictionary helper in ReadJson; it stays null when
        /// the JSON omits it.
        /// </summary>
        public Dictionary<DifficultyLevel, float> ShotDistanceValues;
        public float PreCameraBlendTime;
        /// <summary>
        /// These arrays take their length from the JSON list and stay null if the property is
        /// absent.
        /// </summary>
        public float[] PreCameraOffset;
        public float[] CameraOffset;
        public float[] CameraLookAtOffset;
        /// <summary>
        /// Builds a new instance instead of filling existingValue; objectType, existingValue and
        /// serializer are only passed on to the list and dictionary helpers.
        /// </summary>
        public static GoalieGameTunables ReadJson(JsonReader reader, System.Type objectType, object existingValue,
                                     JsonSerializer serializer)
        {
            GoalieGameTunables wrapperVal = new GoalieGameTunables();
            // Each Read advances one token, and the loop reacts only to property names and to the
            // end of the object. Each helper called below must therefore consume the whole value
            // it reads, or a nested EndObject would stop the loop early.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // Matching is exact and case-sensitive, because a switch on a string compares
                    // ordinally; if a property appears twice, its last value wins.
                    switch (reader.Value.ToString())
                    {
                        case "ShotDistanceValues":
                            wrapperVal.ShotDistanceValues = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, float>, DifficultyLevel, float>(reader, objectType, existingValue, serializer);
                            break;
                        case "PreCameraBlendTime":
                            wrapperVal.PreCameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "PreCameraOffset":
                            wrapperVal.PreCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "CameraOffset":
                            wrapperVal.CameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "CameraLookAtOffset":
                            wrapperVal.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        default:
                            // Skip on a property name moves past that property's whole value,
                            // nested objects and arrays included, so unknown keys are passed over
                            // without ending the loop.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }
            // If the reader runs out of tokens before EndObject, the partly filled instance is
            // still returned.
            return wrapperVal;
        }
    }
    public class CornerKickGameTunables
    {
        /// <summary>
        /// Each Min and Max value is read on its own, so their order is whatever the JSON gives.
        /// </summary>
        public float MinTimeToTarget;
        public float MinCurveForce;
        public float MaxCurveForce;
        public float MinSpinSpeed;
        public float MaxSpinSpeed;
        public float MinTargetTimeOn;
        public float MaxTargetTimeOn;
        public float TimeBallIsOffscreen;
        public float[] BallLaunchPosition;
        public float[] BallLaunchPositionOffset;
        public float[] BallLaunchTargetOffset;
        public float BallLaunchSpeed;
        public float TargetDistance;
        public float[] CameraStartPosition;
        public float[] CameraLookAtOffset;

        public float FeedbackPerfectThreshold;
        public float FeedbackCloseToTargetThreshold;

        public float AttemptTimeOutTime;

        /// <summary>
        /// Parses the same way as the goalie reader: one case per field name, unknown names
        /// skipped, and absent fields left at 0 or null.
        /// </summary>
        public static CornerKickGameTunables ReadJson(JsonReader reader, System.Type objectType, object existingValue,
                                     JsonSerializer serializer)
        {
            CornerKickGameTunables wrapperVal = new CornerKickGameTunables();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "MinTimeToTarget":
                            wrapperVal.MinTimeToTarget = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MinCurveForce":
                            wrapperVal.MinCurveForce = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MaxCurveForce":
                            wrapperVal.MaxCurveForce = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MinSpinSpeed":
                            wrapperVal.MinSpinSpeed = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MaxSpinSpeed":
                            wrapperVal.MaxSpinSpeed = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MinTargetTimeOn":
                            wrapperVal.MinTargetTimeOn = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "MaxTargetTimeOn":
                            wrapperVal.MaxTargetTimeOn = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "TimeBallIsOffscreen":
                            wrapperVal.TimeBallIsOffscreen = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "BallLaunchPosition":
                            wrapperVal.BallLaunchPosition = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "BallLaunchPositionOffset":
                            wrapperVal.BallLaunchPositionOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "BallLaunchTargetOffset":
                            wrapperVal.BallLaunchTargetOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "BallLaunchSpeed":
                            wrapperVal.BallLaunchSpeed = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "TargetDistance":
                            wrapperVal.TargetDistance = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "CameraStartPosition":
                            wrapperVal.CameraStartPosition = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "CameraLookAtOffset":
                            wrapperVal.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;
                        case "FeedbackPerfectThreshold":
                            wrapperVal.FeedbackPerfectThreshold = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "FeedbackCloseToTargetThreshold":
                            wrapperVal.FeedbackCloseToTargetThreshold = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        case "AttemptTimeOutTime":
                            wrapperVal.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }
            return wrapperVal;
        }
    }
    /// <summary>
    /// The field initializers give the values used whenever a field is not set after construction.
    /// </summary>
    public class MatchFlowData
    {
        /// <summary>
        /// The values run from Invalid = -1 and Shoot = 0 up to Hunt = 6, so Count = 7 equals the
        /// number of real moments.
        /// </summary>
        public enum Moment { Invalid = -1, Shoot, Pass, Defend, Save, CornerKickAttack, CornerKickDefend, Hunt, Count }
        /// <summary>
        /// Describes which players a moment may involve: a player count and the roles allowed on
        /// each side.
        /// </summary>
        public class MomentRule
        {
            public int PlayerCount;
            public List<PlayerRole> ValidPlayerRoles;
            public List<PlayerRole> ValidOpponentRoles;
        }
        public bool CompareMatchingSkills = false;
        /// <summary>
        /// With the defaults, a match has 4 regulation moments and 1 overtime moment, so
        /// TotalMomentCount is 5.
        /// </summary>
        public int RegulationMomentCount = 4;
        public int OvertimeMomentCount = 1;

        public int MaxSaveMomentCount = 1;
        public int MaxShotMomentCount = 1;
        public int MaxRegulationOffensiveCount = 2;
        public int MaxRegulationDefensiveCount = 2;

        /// <summary>
        /// Both corner-kick moments map to the same name, so the name alone cannot tell attack from
        /// defend. Invalid and Count have no entry, and indexing with them throws
        /// KeyNotFoundException.
        /// </summary>
        static public Dictionary<Moment, string> MomentNames = new Dictionary<Moment, string> 
        {
            { Moment.Shoot, "_ShootingGame" }, 
            { Moment.Pass, "_PassingGame" }, 
            { Moment.Defend, "_DefendingGame" }, 
            { Moment.Save, "_GoalieGame" }, 
            { Moment.CornerKickAttack, "_CornerKickGame" },
            { Moment.CornerKickDefend, "_CornerKickGame" },
            { Moment.Hunt, "_SoccerHuntGame" } 
        };

        /// <summary>
        /// A two-level table, moment then bool result, giving a score; GetScore reads it.
        /// </summary>
        public SortedDictionary<Moment, SortedDictionary<bool, int>> InteractiveMomentResultScores;
        public SortedDictionary<Moment, MomentRule> MomentRules;

        public SortedDictionary<Moment, int> MomentWeights;
        public SortedDictionary<int, int> SkillCountWeights;
        public SortedDictionary<TeamType, SortedDictionary<string, SortedDictionary<int, int>>> SkillCountWeightOverrides;

        public SortedDictionary<SkillTypes, int> SkillWeights;
        public bool UseRandomSeed = true;

        public SortedDictionary<int, RandomExtensions.GaussianParams> MomentTimes;



        #region helpers

        public int TotalMomentCount { get { return RegulationMomentCount + OvertimeMomentCount; } }

        /// <summary>
        /// Throws KeyNotFoundException when the moment or the result has no entry, and
        /// NullReferenceException if the table was never assigned, since it has no initializer.
        /// </summary>
        public int GetScore(Moment m, bool r)
        {
            return InteractiveMomentResultScores[m][r];
        }

        /// <summary>
        /// Hunt, Invalid and Count are neither offensive nor defensive, so this check and
        /// GetIsDefensiveMoment are not opposites.
        /// </summary>
        public static bool GetIsOffensiveMoment(Moment m)
        {
            return m == Moment.Pass || m == Moment.Shoot || m == Moment.CornerKickAttack;
        }

        public static bool GetIsDefensiveMoment(Moment m)
        {
            return m == Moment.Defend || m == Moment.Save || m == Moment.CornerKickDefend;
        }
        #endregion
    }

    /// <summary>
    /// TWrapper is the concrete subclass itself, which lets the static ReadJson create and return
    /// that subclass through new().
    /// </summary>
    public class SwrveableTunables<TWrapper, TTunable> where TWrapper : SwrveableTunables<TWrapper, TTunable>, new()
    {
        /// <summary>
        /// The expected shape is {"DefaultTunables": {...}, "OverrideVersion": "name",
        /// "OverrideVersions": {"name": {...}}}.
        /// </summary>
        protected const string BaseTuningKey = "DefaultTunables";
        protected const string OverrideKey = "OverrideVersion";
        protected const string OverridesKey = "OverrideVersions";

        /// <summary>
        /// After ReadJson, this holds the base tuning with the selected override already merged in.
        /// </summary>
        public TTunable Tunables;

        public static TWrapper ReadJson(JsonReader reader, System.Type objectType, object existingValue,
                                     JsonSerializer serializer)
        {
            TWrapper wrapperVal = new TWrapper();

            // Loads the whole object into memory so the base block can be edited in place before
            // conversion.
            JObject jObj = JObject.Load(reader);

            JToken jBaseToken = jObj[BaseTuningKey];
            JToken jOverrideKey = jObj[OverrideKey];

            // An empty string or JSON null as the version means no override, and the base block is
            // converted unchanged.
            if (!string.IsNullOrEmpty(jOverrideKey.Value<string>()))
            {
                JToken jOverrideValues = jObj[OverridesKey];
                string overrideKey = jOverrideKey.Value<string>();
                // If OverrideVersions has no block with this name, the token is null and
                // ReplaceBaseValue returns without changing anything.
                JToken jOverrideToken = jOverrideValues[overrideKey];
                var listReplacements = new List<KeyValuePair<JToken, JProperty>>();
                var listAdditions = new List<JProperty>();
                // Merges into jBaseToken in place, so the conversion below sees the merged values.
                // For example, base {"A":1,"B":{"C":2}} with override {"B":{"C":5},"D":3} becomes
                // {"A":1,"B":{"C":5},"D":3}.
                ReplaceBaseValue(jBaseToken as JObject, jOverrideToken, listReplacements, listAdditions);
            }

            // ToObject without arguments uses a default serializer, not the one passed in, so
            // converters set on that serializer do not apply here.
            wrapperVal.Tunables = jBaseToken.ToObject<TTunable>();

            return wrapperVal;
        }


        /// <summary>
        /// Writes only {"DefaultTunables": ...} with the given serializer. Because Tunables already
        /// holds merged values, the output carries them as the base and writes no override keys.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // The cast throws InvalidCastException if value is not a TWrapper.
            TWrapper en = (TWrapper)value;
            writer.WriteStartObject();
            writer.WritePropertyName(BaseTuningKey);
            serializer.Serialize(writer, en.Tunables);
            writer.WriteEndObject();
            return;
        }

        /// <summary>
        /// Applies each property of the override object to the base property with the same name.
        /// Nested objects recurse, any other value replaces the base value whole, and names missing
        /// from the base are added.
        /// </summary>
        public static void ReplaceBaseValue(JObject baseParent, JToken overrideTokens, List<KeyValuePair<JToken,JProperty>> listOfReplacements, List<JProperty> listOfAdditions)
        {
            if (baseParent == null || overrideTokens == null)
                return;

            var allOverrideTokens = (overrideTokens as JObject).Properties();
            foreach (var overrideProperty in allOverrideTokens)
            {
                string overrideName = overrideProperty.Name;
                if (baseParent.ContainsKey(overrideName))
                {
                    JToken baseChild = baseParent[overrideName];
                    JToken overrideChild = overrideProperty.Value;
                    // Only a JObject on the base side leads to recursion, so a base array is
                    // swapped for the override array as a whole, not merged item by item.
                    if (baseChild is JObject)
                    {
                        // NOTE: assumption is that the json structures are identical
                        // i.e. if there is a structure in baseChild, there is a structure in overrideChild
                        Debug.Assert(overrideChild is JObject, "Json mismatch of default and override tuning structures, default is a JObject ('" + baseChild.ToString() + "') but the override is not ('" + overrideChild.ToString() + "')");
                        ReplaceBaseValue(baseChild as JObject, overrideChild, listOfReplacements, listOfAdditions);
                    }
                    else
                    {
                        // NOTE: assumption is that the json structures are identical
                        // i.e. if there is a structure in baseChild, there is a structure in overrideChild
                        Debug.Assert(!(overrideChild is JObject), "Json mismatch of default and override tuning structures, default is a value ('" + baseChild.ToString() + "') but the override is a full JObject ('" + overrideChild.ToString() + "')");

                        baseChild.Replace(overrideChild);
                    }

                }
                else  // NOTE: json objects that don't already exist within the base tuning get simply added.
                {
                    Debug.Log("Property not found in base json, Adding property: " + overrideName + ", base json: " + baseParent.ToString());
                    // A key absent from the base is added with its full value, nested objects
                    // included, with no check against the base structure.
                    baseParent.Add(overrideProperty);
                }
            }
        }
    }
}
