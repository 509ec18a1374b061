/*
 * Holds the text and image reference for one tutorial dialog and converts it to and from a compact
 * JSON array. WriteJson emits Title, TopMessage, BottomMessage, ButtonText and Image by position,
 * then appends each non-empty slot message with no name. ReadJson walks the tokens of such an
 * array, filling the first five fields by position and slot messages by name when it meets
 * property names.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ZendaTro
{
    public class TutorialDialogData
    {
        public string Title;
        public string TopMessage;
        public string BottomMessage;
        public string ButtonText;
        public string Image;
        public string LeftSmallSlotMessage;
        public string RightLargeSlotMessage;
        public string LeftLargeSlotMessage;
        public string RightSmallSlotMessage;
        public string LeftSlotMessage;
        public string MidSlotMessage;
        public string RightSlotMessage;

        public TutorialDialogData() { }
        
        /// <summary>
        /// Expects the reader on the array's start, so the first Read moves inside it. Reading
        /// stops at the first EndArray, so nested arrays would end it early. Any Null token makes
        /// the result null, whether it is the whole value or a single element.
        /// </summary>
        public static TutorialDialogData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            TutorialDialogData tutorialData = new TutorialDialogData();
            // Counts string tokens in order, so a string's position rather than any name decides
            // which field it fills; strings past the fifth are read and dropped.
            int stringIndex = 0;
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Null:
                        {
                            return null;
                        }
                    case JsonToken.PropertyName:
                        {
                            // A name outside this set is not skipped, so its value token is then
                            // handled by the loop itself; a string value there is counted by the
                            // String case.
                            switch ((string)reader.Value)
                            {
                                case "LeftSmallSlotMessage":
                                    tutorialData.LeftSmallSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "RightLargeSlotMessage":
                                    tutorialData.RightLargeSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "LeftLargeSlotMessage":
                                    tutorialData.LeftLargeSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "RightSmallSlotMessage":
                                    tutorialData.RightSmallSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "LeftSlotMessage":
                                    tutorialData.LeftSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "MidSlotMessage":
                                    tutorialData.MidSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                                case "RightSlotMessage":
                                    tutorialData.RightSlotMessage = JsonDeserializer.DeserializeValue<string>(reader);
                                    break;
                            }
                            break;
                        }
                    // The first five string tokens fill Title, TopMessage, BottomMessage,
                    // ButtonText and Image in that order; later ones carry no names.
                    case JsonToken.String:
                        {
                            string text = JsonDeserializer.DeserializeValue<string>(reader);
                            switch (stringIndex++)
                            {
                                case 0: tutorialData.Title = text; break;
                                case 1: tutorialData.TopMessage = text; break;
                                case 2: tutorialData.BottomMessage = text; break;
                                case 3: tutorialData.ButtonText = text; break;
                                case 4: tutorialData.Image = text; break;
                            }
                            break;
                        }
                    case JsonToken.EndArray:
                        {
                            return tutorialData;
                        }
                }
            }
            return tutorialData;
        }

        /// <summary>
        /// A null value writes JSON null. Slot messages that are null or empty are left out, so
        /// after the fifth element a string's position does not tell which slot it came from.
        /// Example: with only MidSlotMessage set, the array holds six strings and the sixth is
        /// MidSlotMessage, not LeftSmallSlotMessage.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            TutorialDialogData tutorialData = (TutorialDialogData)value;
            writer.WriteStartArray();
            writer.WriteValue(tutorialData.Title);
            writer.WriteValue(tutorialData.TopMessage);
            writer.WriteValue(tutorialData.BottomMessage);
            writer.WriteValue(tutorialData.ButtonText);
            writer.WriteValue(tutorialData.Image);
            if (!string.IsNullOrEmpty(tutorialData.LeftSmallSlotMessage))
            {
                writer.WriteValue(tutorialData.LeftSmallSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.RightLargeSlotMessage))
            {
                writer.WriteValue(tutorialData.RightLargeSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.LeftLargeSlotMessage))
            {
                writer.WriteValue(tutorialData.LeftLargeSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.RightSmallSlotMessage))
            {
                writer.WriteValue(tutorialData.RightSmallSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.LeftSlotMessage))
            {
                writer.WriteValue(tutorialData.LeftSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.MidSlotMessage))
            {
                writer.WriteValue(tutorialData.MidSlotMessage);
            }
            if (!string.IsNullOrEmpty(tutorialData.RightSlotMessage))
            {
                writer.WriteValue(tutorialData.RightSlotMessage);
            }
            writer.WriteEndArray();
        }

    }
}
