using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// A team look from the texture database: for each kit texture ("jerseys_0", "shorts_0", ...)
    /// its back and primary colours and its parts. A palette has the same form and only its
    /// colours are used.
    /// </summary>
    public class TeamTextureData
    {
        public string Id;
        public Dictionary<string, TextureInfo> textures = new Dictionary<string, TextureInfo>();

        public class TexturePart
        {
            public string name;
            public ColorData color = new ColorData();

            public TexturePart Clone()
            {
                return new TexturePart { name = name, color = color == null ? null : color.Clone() };
            }
        }

        public class TextureInfo
        {
            public TexturePart back = new TexturePart();
            public TexturePart primary = new TexturePart();
            public List<TexturePart> parts = new List<TexturePart>();

            public TextureInfo Clone()
            {
                var clone = new TextureInfo { back = back == null ? null : back.Clone(), primary = primary == null ? null : primary.Clone() };
                foreach (TexturePart part in parts)
                {
                    clone.parts.Add(part.Clone());
                }
                return clone;
            }
        }

        /// <summary>
        /// Takes the colours of the palette's textures that this look also has: back, primary and
        /// each part the palette lists.
        /// </summary>
        public void ApplyPalette(TeamTextureData palette)
        {
            foreach (var pair in palette.textures)
            {
                TextureInfo texture;
                if (!textures.TryGetValue(pair.Key, out texture))
                {
                    continue;
                }
                TextureInfo colours = pair.Value;
                if (colours.back != null && texture.back != null) texture.back.color = colours.back.color;
                if (colours.primary != null && texture.primary != null) texture.primary.color = colours.primary.color;
                for (int i = 0; i < colours.parts.Count && i < texture.parts.Count; ++i)
                {
                    texture.parts[i].color = colours.parts[i].color;
                }
            }
        }

        public static TeamTextureData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            return serializer.Deserialize<TeamTextureData>(reader);
        }
    }
}
