using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    /// <summary>
    /// Raised by a socket when a new part is attached to it.
    /// </summary>
    public delegate void NewSocketAttachment(object sender, NewSocketEventArgs e);

    /// <summary>
    /// Told when the socket it watches gets a new part.
    /// </summary>
    public interface IOnNewSocketAttachment
    {
        void OnNewSocketAttachment(object sender, CharacterSocket newPart);
    }

    public enum NameRegion
    {
    }

    public enum AppearanceRegion
    {
    }

    /// <summary>
    /// A texture offset.
    /// </summary>
    public class TexturePoint
    {
        public float x;
        public float y;

        public TexturePoint Clone()
        {
            return new TexturePoint { x = x, y = y };
        }

        public void ToString(StringBuilder builder)
        {
            builder.Append(x);
            builder.Append(",");
            builder.Append(y);
        }

        public static TexturePoint ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            return serializer.Deserialize<TexturePoint>(reader);
        }
    }

    /// <summary>
    /// The team textures the character generator dresses characters with.
    /// </summary>
    public class TeamTextureWranglerData
    {
        public static TeamTextureWranglerData Load(string json)
        {
            return JsonConvert.DeserializeObject<TeamTextureWranglerData>(json);
        }

        public static TeamTextureWranglerData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            return serializer.Deserialize<TeamTextureWranglerData>(reader);
        }
    }

    /// <summary>
    /// A character being built: its rank, skin colour and role, which filter the parts chosen, and
    /// its sockets by combined id. Load links the sockets to the character and to each other.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CombinedCharacterData
    {
        [JsonProperty]
        public string id;
        [JsonProperty]
        public ItemRank Rank = ItemRank.None;
        [JsonProperty]
        public SkinColour SkinColour = SkinColour.All;
        [JsonProperty]
        public PlayerRole Role = PlayerRole.None;
        [JsonProperty]
        public SortedDictionary<string, CharacterSocket> sockets = new SortedDictionary<string, CharacterSocket>();

        public CharacterAssetWranglerData assetWrangler;
        public TeamTextureWranglerData textures;
        public hhRandom random = new hhRandom();

        /// <summary>
        /// Null for an unknown socket.
        /// </summary>
        public CharacterSocket GetSocket(CharacterSocketIdentifier socketId)
        {
            CharacterSocket socket;
            sockets.TryGetValue(socketId.combinedId(), out socket);
            return socket;
        }

        public static CombinedCharacterData Load(string json, TeamTextureWranglerData textures, CharacterAssetWranglerData wrangler)
        {
            CombinedCharacterData data = JsonConvert.DeserializeObject<CombinedCharacterData>(json);
            data.textures = textures;
            data.assetWrangler = wrangler;
            data.FixSockets();
            return data;
        }

        public static CombinedCharacterData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            CombinedCharacterData data = serializer.Deserialize<CombinedCharacterData>(reader);
            if (data != null)
            {
                data.FixSockets();
            }
            return data;
        }

        void FixSockets()
        {
            foreach (CharacterSocket socket in sockets.Values)
            {
                socket.FixSocket(this);
            }
        }
    }
}
