/*
 * Holds card size and prefab enums and the parameter object used when instantiating card prefabs.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public static class CardTypes
{
	public enum CardSize
	{
		Small,
		Medium,
		Large,
        Mini,
        Upgrade
	}

    public enum CardPrefabType
    {
        Large,
        MatchFlow,
        Mini,
        /// <summary>
        /// Count comes last, so its value equals the number of prefab types before it.
        /// </summary>
        Count,
    }

	// Params used for instantiating card prefabs
	public class CardInitParams
	{
        public CardPrefabType PrefabType;
		public CardSize Size;
        public bool UseCountryTexture;
		public string TeamTextureId;
		public string TeamPaletteId;
		
        /// <summary>
        /// Optional and DefaultParameterValue let callers omit type and size, giving Large for
        /// both.
        /// </summary>
        public CardInitParams([Optional, DefaultParameterValue(CardPrefabType.Large)] CardPrefabType type,
            [Optional, DefaultParameterValue(CardSize.Large)] CardSize size,
            bool countryTex = false,
            string teamTexId = null,
            string teamPalletteId = null)
		{
            PrefabType = type;
			Size = size;
            UseCountryTexture = countryTex;
			// Null and empty ids are both stored as string.Empty, so the constructor never leaves
			// them null.
			TeamTextureId = string.IsNullOrEmpty (teamTexId) ? string.Empty : teamTexId;
			TeamPaletteId = string.IsNullOrEmpty (teamPalletteId) ? string.Empty : teamPalletteId;
		}
        /// <summary>
        /// Restores the same values the constructor gives when called with no arguments.
        /// </summary>
        public void Reset() {
            PrefabType = CardPrefabType.Large;
            Size = CardSize.Large;
            UseCountryTexture = false;
            TeamTextureId = string.Empty;
            TeamPaletteId = string.Empty;
        }
	}
}
