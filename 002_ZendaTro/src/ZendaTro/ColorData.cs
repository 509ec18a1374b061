/*
 * Stores a colour as four bytes and converts it to and from floats, byte lists, text and Unity
 * colours. Alpha stays 255 unless a list supplies a fourth byte. ReadJson accepts a byte array or
 * an object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// An RGBA colour in bytes. Tuning writes colours as byte lists, [r, g, b] or [r, g, b, a].
    /// </summary>
    public class ColorData
    {
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// Opaque by default, so the byte and float constructors leave alpha at 255.
        /// </summary>
        public byte a = 255;

        public ColorData() { }

        public ColorData(byte r, byte g, byte b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        /// <summary>
        /// Components from 0 to 1.
        /// </summary>
        public ColorData(float r, float g, float b)
        {
            // ToByte clamps to 0..1, scales and rounds: 0.5 gives Math.Round(127.5) = 128, 1.2
            // gives 255, -0.3 gives 0.
            this.r = ToByte(r);
            this.g = ToByte(g);
            this.b = ToByte(b);
        }

        public ColorData(List<byte> rgba)
        {
            setFromArray(rgba);
        }

        static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
        }

        public void setFromArray(IList<byte> rgba)
        {
            // The list needs at least three items, or indexing goes out of range; items after the
            // fourth are ignored.
            r = rgba[0];
            g = rgba[1];
            b = rgba[2];
            a = rgba.Count > 3 ? rgba[3] : (byte)255;
        }

        public ColorData Clone()
        {
            // All fields are bytes, so the memberwise copy shares nothing with the original.
            return (ColorData)MemberwiseClone();
        }

        public void ToString(StringBuilder builder)
        {
            // Writes four numbers such as 255,128,0,255, with no spaces and alpha always included.
            builder.Append(r);
            builder.Append(",");
            builder.Append(g);
            builder.Append(",");
            builder.Append(b);
            builder.Append(",");
            builder.Append(a);
        }

        public UnityEngine.Color ToUnityColor()
        {
            // Divides each byte by 255, so 128 becomes about 0.502.
            return new UnityEngine.Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public float percentR() { return r / 255f; }
        public float percentG() { return g / 255f; }
        public float percentB() { return b / 255f; }

        /// <summary>
        /// Reads a byte list or an object with r, g, b and a.
        /// </summary>
        public static ColorData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // When called on the property name, it first steps onto the value.
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType == JsonToken.StartArray)
            {
                // An array goes through DeserializeList<byte> and then setFromArray, so it must
                // hold three or four items.
                return new ColorData(JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer));
            }
            // Any other token is deserialized as an ordinary object with r, g, b and a.
            return serializer.Deserialize<ColorData>(reader);
        }
    }
}
