/*
 * Serializes a tutorial event as a two-element JSON array of its type name and data string. A
 * Newtonsoft.Json converter delegates to the static ReadJson and WriteJson defined here.
 */
using Newtonsoft.Json;
using System;

using ZendaTro;

public class TutorialEventData {
  public TutorialEventType EventType;
  public string EventData;
  public TutorialEventData() {}
  public override string ToString() {
    return EventType.ToString() + "_" + EventData;
  }

  /// <summary>
  /// Reads tokens until the array ends. A null token anywhere returns null, the first string sets
  /// EventType, each later string overwrites EventData, and other tokens are skipped.
  /// </summary>
  public static TutorialEventData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
    TutorialEventData val = new TutorialEventData();
    int stringIndex = 0;

    while(reader.Read()) {
      if(reader.TokenType == JsonToken.Null) {
        return null;
      } else if(reader.TokenType == JsonToken.String) {
        // The first string token is the event type, and later string tokens set the event data.
        if(stringIndex++ == 0) {
          val.EventType = JsonDeserializer.ConvertValue<TutorialEventType>(reader);
        } else {
          val.EventData = JsonDeserializer.DeserializeValue<string>(reader);
        }
      } else if(reader.TokenType == JsonToken.EndArray) {
        break;
      }
    }

    return val;
  }

  public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
    if(value == null) {
      writer.WriteNull();
      return;
    }

    TutorialEventData val = (TutorialEventData)value;

    writer.WriteStartArray();
    // The type is written by name, matching the first string ReadJson expects.
    writer.WriteValue(val.EventType.ToString());
    writer.WriteValue(val.EventData);
    writer.WriteEndArray();
  }
}

public class TutorialEventConverter : JsonConverter {
  public TutorialEventConverter() {}
  public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
    TutorialEventData.WriteJson(writer, value, serializer);
  }

  public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
    return TutorialEventData.ReadJson(reader, objectType, existingValue, serializer);
  }

  /// <summary>
  /// Accepts TutorialEventData and any type derived from it.
  /// </summary>
  public override bool CanConvert(Type objectType) {
    return typeof(TutorialEventData).IsAssignableFrom(objectType);
  }
}
