/*
 * Provides hand-written Newtonsoft.Json converters for interactivity tuning data.
 * SwrveableInteractivityTunableConverter forwards both directions to static helpers on the generic
 * SwrveableTunables base, while InteractivityTunablesConverter forwards to the static ReadJson and
 * WriteJson on InteractivityTunables. ReadJson walks the reader token by token, assigning each
 * known property and skipping unknown ones, and WriteJson emits the same property names in a fixed
 * order, so the two methods must be kept in step when a field is added.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZendaTro
{
    #region SwrveableInteractivityTunables

    /// <summary>
    /// Registered on SwrveableInteractivityTunables through its JsonConverter attribute; both
    /// directions delegate to the generic base's static methods with InteractivityTunables as the
    /// second type argument.
    /// </summary>
    public class SwrveableInteractivityTunableConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches the type itself and any subclass of it.
            return typeof(SwrveableInteractivityTunables).IsAssignableFrom(objectType);
        }
    }

    /// <summary>
    /// Has no members of its own; its serialization is entirely the base class's, routed through
    /// the converter above.
    /// </summary>
    [JsonConverter(typeof(SwrveableInteractivityTunableConverter))]
    public class SwrveableInteractivityTunables : SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>
    {
        public SwrveableInteractivityTunables() { }

    }

    #endregion

    #region InteractivityTunables

    /// <summary>
    /// The converter attribute makes Newtonsoft use the static ReadJson and WriteJson below instead
    /// of reflection-based member mapping.
    /// </summary>
    [JsonConverter(typeof(InteractivityTunablesConverter))]
    public class InteractivityTunables
    {
        public float FieldMaxX;
        public float FieldMaxZ;
        public float AttemptTimeOutTime;
        public int CardBattleWinBonus;

        /// <summary>
        /// Each DifficultyLevel key maps to a list of ints read through DeserializeList.
        /// </summary>
        public Dictionary<DifficultyLevel, List<int>> DifficultyLevelRanges;

        public KickingGameTunables KickingGames;
        public ShootingGameTunables ShootingGame;
        public PassingGameTunables PassingGame;
        public KickInterceptorGameTunables KickInterceptorGames;
        public DefendingGameTunables DefendingGame;
        public GoalieGameTunables GoalieGame;
        public CornerKickGameTunables CornerKickGame;

        /// <summary>
        /// Each case reads the value that follows the property name and then continues, so
        /// reader.Read() moves on to the next token.
        /// </summary>
        public static InteractivityTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var retval = new InteractivityTunables();
            // The loop ends at the first EndObject it sees or when the reader runs out of tokens;
            // fields never named in the JSON keep their default values.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch(reader.Value.ToString())
                    {
                        case "FieldMaxX":
                            retval.FieldMaxX = JsonDeserializer.DeserializeValue<float>(reader);
                            continue;
                        case "FieldMaxZ":
                            retval.FieldMaxZ = JsonDeserializer.DeserializeValue<float>(reader);
                            continue;
                         case "AttemptTimeOutTime":
                            retval.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>(reader);
                            continue;
                        case "CardBattleWinBonus":
                            retval.CardBattleWinBonus = JsonDeserializer.DeserializeValue<int>(reader);
                            continue;
                        case "DifficultyLevelRanges":
                            // The factory builds each dictionary value as a List<int>, and the
                            // enclosing dictionary call handles the DifficultyLevel keys.
                            JsonDeserializer.InstantiateMethod df = (r, o, e, s) => { return JsonDeserializer.DeserializeList<int>(r, o, e, s, null); };
                            retval.DifficultyLevelRanges = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, List<int>>, DifficultyLevel, List<int>>(reader, objectType, existingValue, serializer, df);
                            continue;
                        case "KickingGames":
                            retval.KickingGames = KickingGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "ShootingGame":
                            retval.ShootingGame = ShootingGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "PassingGame":
                            retval.PassingGame = PassingGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "KickInterceptorGames":
                            retval.KickInterceptorGames = KickInterceptorGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "DefendingGame":
                            retval.DefendingGame = DefendingGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "GoalieGame":
                            retval.GoalieGame = GoalieGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        case "CornerKickGame":
                            retval.CornerKickGame = CornerKickGameTunables.ReadJson(reader, objectType, existingValue, serializer);
                            continue;
                        default:
                            // Skip consumes the unknown property's whole value, nested objects and
                            // arrays included, so unrecognised fields are ignored without putting
                            // the loop out of step.
                            reader.Skip();
                            continue;
                    }
                }
                // Reached only for tokens that are not property names, since every case above uses
                // continue.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Writes a JSON null for a null value; otherwise it emits an object with every field, set
        /// or not, under the same names ReadJson recognises. Scalars are written directly, while
        /// the dictionary and the nested game tunables go through serializer.Serialize, so their
        /// own converters or default handling apply.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            InteractivityTunables tunable = (InteractivityTunables)value;
            writer.WriteStartObject();

            writer.WritePropertyName("FieldMaxX");
            writer.WriteValue(tunable.FieldMaxX);

            writer.WritePropertyName("FieldMaxZ");
            writer.WriteValue(tunable.FieldMaxZ);

            writer.WritePropertyName("AttemptTimeOutTime");
            writer.WriteValue(tunable.AttemptTimeOutTime);

            writer.WritePropertyName("CardBattleWinBonus");
            writer.WriteValue(tunable.CardBattleWinBonus);

            writer.WritePropertyName("DifficultyLevelRanges");
            serializer.Serialize(writer, tunable.DifficultyLevelRanges);

            writer.WritePropertyName("KickingGames");
            serializer.Serialize(writer, tunable.KickingGames);

            writer.WritePropertyName("ShootingGame");
            serializer.Serialize(writer, tunable.ShootingGame);

            writer.WritePropertyName("PassingGame");
            serializer.Serialize(writer, tunable.PassingGame);

            writer.WritePropertyName("KickInterceptorGames");
            serializer.Serialize(writer, tunable.KickInterceptorGames);

            writer.WritePropertyName("DefendingGame");
            serializer.Serialize(writer, tunable.DefendingGame);

            writer.WritePropertyName("GoalieGame");
            serializer.Serialize(writer, tunable.GoalieGame);

            writer.WritePropertyName("CornerKickGame");
            serializer.Serialize(writer, tunable.CornerKickGame);

            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Attached through the attribute on InteractivityTunables; it holds no logic of its own and
    /// only forwards to the static methods there.
    /// </summary>
    public class InteractivityTunablesConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            InteractivityTunables.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return InteractivityTunables.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(InteractivityTunables).IsAssignableFrom(objectType);
        }
    }

    #endregion
}
