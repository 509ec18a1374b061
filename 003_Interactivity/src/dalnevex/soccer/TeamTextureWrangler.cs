using System.Collections.Generic;
using UnityEngine;
using ZendaTro;

namespace dalnevex.soccer
{
    /// <summary>
    /// Builds kit textures from the looks in the texture database. A kit texture ("jerseys_0",
    /// "shorts_0", ...) is filled with its back colour, and the primary colour and each part's
    /// colour are laid over it through the grayscale mask of the same name under Resources (a
    /// layer without a mask is left out). A team texture holds all the kit textures of a look, in
    /// name order, each in a horizontal band. The local team's texture is kept and only rebuilt
    /// when the team's look changes; a temporary texture is built on every call.
    /// </summary>
    public static class TeamTextureWrangler
    {
        private const string MASK_PATH = "dortelor/characters/textures/";
        private const int TEAM_TEXTURE_SIZE = 512;

        private static Texture2D _localTeamTexture;
        private static string _localTeamKey;

        public static Texture2D getLocalTeamTexture(string textureId, string paletteId, TextureDBData db)
        {
            string key = textureId + "/" + paletteId;
            if (_localTeamTexture == null || _localTeamKey != key)
            {
                if (_localTeamTexture != null)
                {
                    Object.Destroy(_localTeamTexture);
                }
                _localTeamTexture = generateTeamTexture(db.GetTeamTexture(textureId, paletteId), "Local_" + key);
                _localTeamKey = key;
            }
            return _localTeamTexture;
        }

        public static Texture2D getTemporaryTeamTexture(string textureId, string paletteId, TextureDBData db)
        {
            return generateTeamTexture(db.GetTeamTexture(textureId, paletteId), "Temporary_" + textureId + "/" + paletteId);
        }

        /// <summary>
        /// One kit texture of size by size pixels; scale repeats the masks that many times across it.
        /// </summary>
        public static Texture2D generateMergeableTexture(TeamTextureData.TextureInfo info, int size, string namePrefix, float scale)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
            texture.name = namePrefix + size;
            Color[] pixels = new Color[size * size];
            Fill(pixels, size, size, 0, info, scale);
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        private static Texture2D generateTeamTexture(TeamTextureData look, string name)
        {
            Texture2D texture = new Texture2D(TEAM_TEXTURE_SIZE, TEAM_TEXTURE_SIZE, TextureFormat.ARGB32, false);
            texture.name = name;
            Color[] pixels = new Color[TEAM_TEXTURE_SIZE * TEAM_TEXTURE_SIZE];

            List<string> names = new List<string>(look.textures.Keys);
            names.Sort();
            int bandHeight = names.Count > 0 ? TEAM_TEXTURE_SIZE / names.Count : 0;
            for (int i = 0; i < names.Count; ++i)
            {
                Fill(pixels, TEAM_TEXTURE_SIZE, bandHeight, i * bandHeight, look.textures[names[i]], 1f);
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Paints one kit texture into the rows [top, top + height) of a width-wide pixel array.
        /// </summary>
        private static void Fill(Color[] pixels, int width, int height, int top, TeamTextureData.TextureInfo info, float scale)
        {
            Color back = info.back != null && info.back.color != null ? info.back.color.ToUnityColor() : Color.white;

            List<KeyValuePair<Texture2D, Color>> layers = new List<KeyValuePair<Texture2D, Color>>();
            AddLayer(layers, info.primary);
            foreach (TeamTextureData.TexturePart part in info.parts)
            {
                AddLayer(layers, part);
            }

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    Color colour = back;
                    foreach (KeyValuePair<Texture2D, Color> layer in layers)
                    {
                        Texture2D mask = layer.Key;
                        int maskX = (int)(x * scale * mask.width / width) % mask.width;
                        int maskY = (int)(y * scale * mask.height / height) % mask.height;
                        colour = Color.Lerp(colour, layer.Value, mask.GetPixel(maskX, maskY).grayscale);
                    }
                    pixels[(top + y) * width + x] = colour;
                }
            }
        }

        private static void AddLayer(List<KeyValuePair<Texture2D, Color>> layers, TeamTextureData.TexturePart part)
        {
            if (part == null || part.color == null || string.IsNullOrEmpty(part.name))
            {
                return;
            }

            Texture2D mask = Resources.Load<Texture2D>(MASK_PATH + part.name);
            if (mask != null && mask.width > 0 && mask.height > 0)
            {
                layers.Add(new KeyValuePair<Texture2D, Color>(mask, part.color.ToUnityColor()));
            }
        }
    }
}
