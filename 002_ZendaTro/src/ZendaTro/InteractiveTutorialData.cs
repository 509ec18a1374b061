/*
 * Holds the tuning flags and overrides for one interactive tutorial and reads and writes them as
 * JSON by hand. The constructor gives each field its default. WriteJson emits a field only when it
 * differs from that default, and ReadJson starts from a freshly constructed object, so any omitted
 * field reads back as its default. InteractiveTutorials is a string-keyed dictionary of these
 * whose JsonConverter attribute routes serialization through the same ReadJson and WriteJson pair,
 * one object per key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
    public class InteractiveTutorialData
    {
        /// <summary>
        /// The _DEFAULT constants feed both the constructor's starting values and WriteJson's omit
        /// test. Changing one therefore changes both which values get written and what a missing
        /// property reads back as.
        /// </summary>
        private const bool TeachSwipe_DEFAULT = false;
        private const bool TeachTargetTap_DEFAULT = false;
        private const bool TeachTimer_DEFAULT = false;
        private const bool PauseForText_DEFAULT = false;
        private const bool TeachCurve_DEFAULT = false;
        /// <summary>
        /// HitOkToContinue is the only flag that defaults to true. A tutorial with it false is
        /// written as "HitOkToContinue": false, while true is left out and restored by the
        /// constructor on read.
        /// </summary>
        private const bool HitOkToContinue_DEFAULT = true;
        private const string NextTutorial_DEFAULT = "";
        private const bool DisplayAttemptIndicators_DEFAULT = false;
        private const bool TimerDisabled_DEFAULT = false;
        private const string DefenderScenario_DEFAULT = "";
        /// <summary>
        /// The enum defaults use the Count or Invalid members, so an enum field still holding one
        /// of these is recognised by comparison and omitted from JSON.
        /// </summary>
        private const BallSpeed BallSpeed_DEFAULT = BallSpeed.Count;
        private const DifficultyLevel TargetDifficultyOverride_DEFAULT = DifficultyLevel.Count;
        private const ShotDistances OverrideShotDistance_DEFAULT = ShotDistances.Invalid;
        private const ShotAngles OverrideShotAngle_DEFAULT = ShotAngles.Invalid;
        private const int OverrideTargetIndex_DEFAULT = -1;
        /// <summary>
        /// These four defaults are public, so code outside the class can compare against them; the
        /// other defaults are private.
        /// </summary>
        public const int OverrideSaveAngle_DEFAULT = 100000;
        public const DifficultyLevel OverrideSaveShotDistanceDifficulty_DEFAULT = DifficultyLevel.VERY_EASY;
        public const int OverrideKickDistance_DEFAULT = -1;
        public const int OverrideKickWind_DEFAULT = 0;
        /// <summary>
        /// Float defaults are compared with !=, so only a value exactly equal to the default is
        /// omitted; -1.0f is exact in binary, so a PauseDistance left at -1.0f is never written.
        /// </summary>
        private const float PauseDistance_DEFAULT = -1.0f;
        private const float TutorialExplanationTime_DEFAULT = 0.1f;
        private const string PauseText1_DEFAULT = "";
        private const string PauseText2_DEFAULT = "";
        private const float TargetAppearTime_DEFAULT = 0.0f;

        public bool TeachSwipe;
        public bool TeachTimer;
        public bool TeachTargetTap;
        public bool PauseForText;
        public bool TeachCurve;
        public bool HitOkToContinue;
        public string NextTutorial;
        public bool DisplayAttemptIndicators;
        public bool TimerDisabled;
        public string DefenderScenario;
        public BallSpeed BallSpeed;
        public DifficultyLevel TargetDifficultyOverride;
        public ShotDistances OverrideShotDistance;
        public ShotAngles OverrideShotAngle;
        public int OverrideTargetIndex;
        /// <summary>
        /// Has no default constant: the constructor leaves it null and WriteJson writes it only
        /// when non-null. An empty array is written as [] and reads back empty, which is distinct
        /// from null.
        /// </summary>
        public int[] OverrideSaveHints;
        public int OverrideSaveAngle;
        public DifficultyLevel OverrideSaveShotDistanceDifficulty;
        public int OverrideKickDistance;
        public int OverrideKickWind;
        public float PauseDistance;
        public float TutorialExplanationTime;
        public string PauseText1;
        public string PauseText2;
        public float TargetAppearTime;
        /// <summary>
        /// Not handled by ReadJson or WriteJson, so it is not part of the JSON. A deserialized
        /// object has it at 0.
        /// </summary>
        public float PauseForTextStartTime;

        /// <summary>
        /// Sets every field that has a _DEFAULT constant; OverrideSaveHints stays null and
        /// PauseForTextStartTime stays 0.
        /// </summary>
        public InteractiveTutorialData()
        {
            TeachSwipe = TeachSwipe_DEFAULT;    
            TeachTimer = TeachTimer_DEFAULT;
            TeachTargetTap = TeachTargetTap_DEFAULT;
            PauseForText = PauseForText_DEFAULT;
            TeachCurve = TeachCurve_DEFAULT;
            HitOkToContinue = HitOkToContinue_DEFAULT;
            NextTutorial = NextTutorial_DEFAULT;
            DisplayAttemptIndicators = DisplayAttemptIndicators_DEFAULT;
            TimerDisabled = TimerDisabled_DEFAULT;
            DefenderScenario = DefenderScenario_DEFAULT;
            BallSpeed = BallSpeed_DEFAULT;
            TargetDifficultyOverride = TargetDifficultyOverride_DEFAULT;
            OverrideShotDistance = OverrideShotDistance_DEFAULT;
            OverrideShotAngle = OverrideShotAngle_DEFAULT;
            OverrideTargetIndex = OverrideTargetIndex_DEFAULT;
            OverrideSaveAngle = OverrideSaveAngle_DEFAULT;
            OverrideSaveShotDistanceDifficulty = OverrideSaveShotDistanceDifficulty_DEFAULT;
            OverrideKickDistance = OverrideKickDistance_DEFAULT;
            OverrideKickWind = OverrideKickWind_DEFAULT;
            PauseDistance = PauseDistance_DEFAULT;
            TutorialExplanationTime = TutorialExplanationTime_DEFAULT;
            PauseText1 = PauseText1_DEFAULT;
            PauseText2 = PauseText2_DEFAULT;
            TargetAppearTime = TargetAppearTime_DEFAULT;            
        }

        #region JSON writers and readers
        /// <summary>
        /// Builds the result from the constructor, then overwrites only the properties it finds.
        /// Absent properties keep their defaults, and a repeated property keeps its last value.
        /// </summary>
        public static InteractiveTutorialData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A fresh object is built even when existingValue is supplied, so deserialization
            // never fills in an existing instance.
            InteractiveTutorialData result = new InteractiveTutorialData();

            // The first Read moves past the token the reader is on at entry. The loop ends at the
            // first EndObject token it sees itself, or when Read returns false at end of input, in
            // which case the partly filled result is returned.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // The C# string switch is case-sensitive, so a property spelled with different
                    // casing falls to the default branch and is skipped.
                    switch (reader.Value.ToString())
                    {
                        case "TeachSwipe":
                            {
                                // Each known property is read with the helper for that field's
                                // type and assigned, replacing the constructor default.
                                result.TeachSwipe = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "TeachTimer":
                            {
                                result.TeachTimer = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "TeachTargetTap":
                            {
                                result.TeachTargetTap = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "PauseForText":
                            {
                                result.PauseForText = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "TeachCurve":
                            {
                                result.TeachCurve = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "HitOkToContinue":
                            {
                                result.HitOkToContinue = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "NextTutorial":
                            {
                                result.NextTutorial = JsonDeserializer.DeserializeValue<string>(reader);
                                break;
                            }
                        case "DisplayAttemptIndicators":
                            {
                                result.DisplayAttemptIndicators = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "TimerDisabled":
                            {
                                result.TimerDisabled = JsonDeserializer.DeserializeValue<bool>(reader);
                                break;
                            }
                        case "DefenderScenario":
                            {
                                result.DefenderScenario = JsonDeserializer.DeserializeValue<string>(reader);
                                break;
                            }
                        case "BallSpeed":
                            {
                                result.BallSpeed = JsonDeserializer.DeserializeValue<BallSpeed>(reader);
                                break;
                            }
                        case "TargetDifficultyOverride":
                            {
                                result.TargetDifficultyOverride = JsonDeserializer.DeserializeValue<DifficultyLevel>(reader);
                                break;
                            }
                        case "OverrideShotDistance":
                            {
                                result.OverrideShotDistance = JsonDeserializer.DeserializeValue<ShotDistances>(reader);
                                break;
                            }
                        case "OverrideShotAngle":
                            {
                                result.OverrideShotAngle = JsonDeserializer.DeserializeValue<ShotAngles>(reader);
                                break;
                            }
                        case "OverrideTargetIndex":
                            {
                                result.OverrideTargetIndex = JsonDeserializer.DeserializeValue<int>(reader);
                                break;
                            }
                        case "OverrideSaveHints":
                            {
                                // Read through the list helper and converted with ToArray, so the
                                // field always receives a new array.
                                result.OverrideSaveHints = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer, null).ToArray();
                                break;
                            }
                        case "OverrideSaveAngle":
                            {
                                result.OverrideSaveAngle = JsonDeserializer.DeserializeValue<int>(reader);
                                break;
                            }
                        case "OverrideSaveShotDistanceDifficulty":
                            {
                                result.OverrideSaveShotDistanceDifficulty = JsonDeserializer.DeserializeValue<DifficultyLevel>(reader);
                                break;
                            }
                        case "OverrideKickDistance":
                            {
                                result.OverrideKickDistance = JsonDeserializer.DeserializeValue<int>(reader);
                                break;
                            }
                        case "OverrideKickWind":
                            {
                                result.OverrideKickWind = JsonDeserializer.DeserializeValue<int>(reader);
                                break;
                            }
                        case "PauseDistance":
                            {
                                result.PauseDistance = JsonDeserializer.DeserializeValue<float>(reader);
                                break;
                            }
                        case "TutorialExplanationTime":
                            {
                                result.TutorialExplanationTime = JsonDeserializer.DeserializeValue<float>(reader);
                                break;
                            }
                        case "PauseText1":
                            {
                                result.PauseText1 = JsonDeserializer.DeserializeValue<string>(reader);
                                break;
                            }
                        case "PauseText2":
                            {
                                result.PauseText2 = JsonDeserializer.DeserializeValue<string>(reader);
                                break;
                            }
                        case "TargetAppearTime":
                            {
                                result.TargetAppearTime = JsonDeserializer.DeserializeValue<float>(reader);
                                break;
                            }
                        // For an unknown property, Skip on a PropertyName token advances past its
                        // value, including any nested object or array, so unrecognised data cannot
                        // end the loop early.
                        default:
                            {
                                reader.Skip();
                                break;
                            }
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes only non-default fields in a fixed order; ReadJson matches by name and does not
        /// depend on that order.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value becomes JSON null; InteractiveTutorials.WriteJson reaches this branch
            // for null dictionary entries.
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // The cast throws InvalidCastException if value is any other type.
            InteractiveTutorialData objectValue = (InteractiveTutorialData)value;

            writer.WriteStartObject();

            // Each field with a _DEFAULT constant has a branch below and is written only when it
            // differs from that default.
            if (objectValue.TeachSwipe != TeachSwipe_DEFAULT)
            {
                writer.WritePropertyName("TeachSwipe");
                writer.WriteValue(objectValue.TeachSwipe);
            }

            if (objectValue.TeachTimer != TeachTimer_DEFAULT)
            {
                writer.WritePropertyName("TeachTimer");
                writer.WriteValue(objectValue.TeachTimer);
            }
            if (objectValue.TeachTargetTap != TeachTargetTap_DEFAULT)
            {
                writer.WritePropertyName("TeachTargetTap");
                writer.WriteValue(objectValue.TeachTargetTap);
            }
            if (objectValue.PauseForText != PauseForText_DEFAULT)
            {
                writer.WritePropertyName("PauseForText");
                writer.WriteValue(objectValue.PauseForText);
            }
            if (objectValue.TeachCurve != TeachCurve_DEFAULT)
            {
                writer.WritePropertyName("TeachCurve");
                writer.WriteValue(objectValue.TeachCurve);
            }
            if (objectValue.HitOkToContinue != HitOkToContinue_DEFAULT)
            {
                writer.WritePropertyName("HitOkToContinue");
                writer.WriteValue(objectValue.HitOkToContinue);
            }
            // Strings are compared by value. A null NextTutorial differs from the empty default
            // and is therefore written; the same holds for DefenderScenario and the pause texts.
            if (objectValue.NextTutorial != NextTutorial_DEFAULT)
            {
                writer.WritePropertyName("NextTutorial");
                writer.WriteValue(objectValue.NextTutorial);
            }
            if (objectValue.DisplayAttemptIndicators != DisplayAttemptIndicators_DEFAULT)
            {
                writer.WritePropertyName("DisplayAttemptIndicators");
                writer.WriteValue(objectValue.DisplayAttemptIndicators);
            }
            if (objectValue.TimerDisabled != TimerDisabled_DEFAULT)
            {
                writer.WritePropertyName("TimerDisabled");
                writer.WriteValue(objectValue.TimerDisabled);
            }
            if (objectValue.DefenderScenario != DefenderScenario_DEFAULT)
            {
                writer.WritePropertyName("DefenderScenario");
                writer.WriteValue(objectValue.DefenderScenario);
            }
            // Enum overrides are written as their names through ToString. With the defaults,
            // BallSpeed.Count for example is never written.
            if (objectValue.BallSpeed != BallSpeed_DEFAULT)
            {
                writer.WritePropertyName("BallSpeed");
                writer.WriteValue(objectValue.BallSpeed.ToString());
            }
            if (objectValue.TargetDifficultyOverride != TargetDifficultyOverride_DEFAULT)
            {
                writer.WritePropertyName("TargetDifficultyOverride");
                writer.WriteValue(objectValue.TargetDifficultyOverride.ToString());
            }
            if (objectValue.OverrideShotDistance != OverrideShotDistance_DEFAULT)
            {
                writer.WritePropertyName("OverrideShotDistance");
                writer.WriteValue(objectValue.OverrideShotDistance.ToString());
            }
            if (objectValue.OverrideShotAngle != OverrideShotAngle_DEFAULT)
            {
                writer.WritePropertyName("OverrideShotAngle");
                writer.WriteValue(objectValue.OverrideShotAngle.ToString());
            }
            if (objectValue.OverrideTargetIndex != OverrideTargetIndex_DEFAULT)
            {
                writer.WritePropertyName("OverrideTargetIndex");
                writer.WriteValue(objectValue.OverrideTargetIndex);                
            }            
            // The only field not compared with a default: any non-null array is written, even an
            // empty one.
            if (objectValue.OverrideSaveHints != null)
            {
                writer.WritePropertyName("OverrideSaveHints");
                // Elements are written inline as plain integers rather than passed to the
                // serializer.
                writer.WriteStartArray();
                foreach (int item in objectValue.OverrideSaveHints)
                {
                    writer.WriteValue(item);
                }
                writer.WriteEndArray();
            }
            if (objectValue.OverrideSaveAngle != OverrideSaveAngle_DEFAULT)
            {
                writer.WritePropertyName("OverrideSaveAngle");
                writer.WriteValue(objectValue.OverrideSaveAngle);
            }
            if (objectValue.OverrideSaveShotDistanceDifficulty != OverrideSaveShotDistanceDifficulty_DEFAULT)
            {
                writer.WritePropertyName("OverrideSaveShotDistanceDifficulty");
                // Unlike the other enums, this one goes through the object overload of WriteValue
                // rather than through ToString.
                writer.WriteValue((object)objectValue.OverrideSaveShotDistanceDifficulty);
            }
            if (objectValue.OverrideKickDistance != OverrideKickDistance_DEFAULT)
            {
                writer.WritePropertyName("OverrideKickDistance");
                writer.WriteValue(objectValue.OverrideKickDistance);
            }
            if (objectValue.OverrideKickWind != OverrideKickWind_DEFAULT)
            {
                writer.WritePropertyName("OverrideKickWind");
                writer.WriteValue(objectValue.OverrideKickWind);
            }
            if (objectValue.PauseDistance != PauseDistance_DEFAULT)
            {
                writer.WritePropertyName("PauseDistance");
                writer.WriteValue(objectValue.PauseDistance);
            }
            if (objectValue.TutorialExplanationTime != TutorialExplanationTime_DEFAULT)
            {
                writer.WritePropertyName("TutorialExplanationTime");
                writer.WriteValue(objectValue.TutorialExplanationTime);
            }
            if (objectValue.PauseText1 != PauseText1_DEFAULT)
            {
                writer.WritePropertyName("PauseText1");
                writer.WriteValue(objectValue.PauseText1);
            }
            if (objectValue.PauseText2 != PauseText2_DEFAULT)
            {
                writer.WritePropertyName("PauseText2");
                writer.WriteValue(objectValue.PauseText2);
            }
            if (objectValue.TargetAppearTime != TargetAppearTime_DEFAULT)
            {
                writer.WritePropertyName("TargetAppearTime");
                writer.WriteValue(objectValue.TargetAppearTime);
            }

            writer.WriteEndObject();
        }
        #endregion
    }

    /// <summary>
    /// The attribute makes Json.NET use InteractiveTutorialsConverter for this type, which sends
    /// each value through InteractiveTutorialData's hand-written methods; InteractiveTutorialData
    /// itself carries no converter attribute.
    /// </summary>
    [JsonConverter(typeof(InteractiveTutorialsConverter))]
    public class InteractiveTutorials : Dictionary<string, InteractiveTutorialData>
    {
        #region JSON writers and readers
        /// <summary>
        /// Delegates to the shared dictionary helper and passes InteractiveTutorialData.ReadJson to
        /// build each value.
        /// </summary>
        public static InteractiveTutorials ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<InteractiveTutorials, string, InteractiveTutorialData>(reader, objectType, existingValue, serializer, InteractiveTutorialData.ReadJson);
        }

        /// <summary>
        /// Writes a JSON object whose property names are the dictionary keys, in the dictionary's
        /// enumeration order, with each value written by InteractiveTutorialData.WriteJson.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer )
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            InteractiveTutorials objectValue = (InteractiveTutorials)value;

            writer.WriteStartObject();
            foreach (KeyValuePair<string, InteractiveTutorialData> pair in objectValue)
            {
                writer.WritePropertyName(pair.Key);
                InteractiveTutorialData.WriteJson(writer, pair.Value, serializer);
            }
            writer.WriteEndObject();
        }
        #endregion
    }

    /// <summary>
    /// Bridges Json.NET's converter interface to the static methods on InteractiveTutorials.
    /// </summary>
    public class InteractiveTutorialsConverter : JsonConverter
    {
        /// <summary>
        /// Null handling is left to InteractiveTutorials.WriteJson, which writes JSON null.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {            
            InteractiveTutorials.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return InteractiveTutorials.ReadJson(reader, objectType, existingValue, serializer);
        }

        /// <summary>
        /// True for InteractiveTutorials and any class derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return (typeof(InteractiveTutorials).IsAssignableFrom(objectType));
        }
    }
}
