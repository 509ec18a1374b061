/*
 * Holds the raw JSON for country, team texture and palette entries and turns them into
 * TeamTextureData on request. GetTeamTexture looks up a team texture and applies a palette to it
 * when one is named. When the texture id is null or absent, it falls back to the country entry
 * with the same id. The id lists and LazyJObject wrappers are built on first access and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace ZendaTro
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TextureDBData
	{
		[JsonProperty]
		private JObject countries;

		private LazyJObject<TeamTextureData> _Countries;

		[JsonProperty]
		private JObject textures;

		private LazyJObject<TeamTextureData> _Textures;

		[JsonProperty]
		private JObject palettes;

		private LazyJObject<TeamTextureData> _Palettes;

		private IList<string> _textureIdList;

		private IList<string> _paletteIdList;
		
		public TextureDBData()
		{
		}

		/// <summary>
		/// Uses the given list as both the texture and palette id lists, so the lazy getters never
		/// read the JSON keys to build them.
		/// </summary>
		public TextureDBData(System.Collections.Generic.List<string> debugList)
		{
			_textureIdList = debugList;
			_paletteIdList = debugList;
		}

		public TeamTextureData GetCountryTexture(string textureId)
		{
			return countries[textureId].ToObject<TeamTextureData>();
		}

		/// <summary>
		/// Example: with a known texture id and a palette id, the texture is converted and the
		/// palette is applied to it. With an unknown texture id, the result comes from countries
		/// instead, using that same id.
		/// </summary>
		public TeamTextureData GetTeamTexture(string textureId, string paletteId)
		{
			TeamTextureData texture = null;
			JToken textureData = null;

			if(textureId != null)
			{
				textures.TryGetValue(textureId, out textureData);
			
				if(textureData != null)
				{
					texture = textureData.ToObject<TeamTextureData>();
					
					if(paletteId != null)
					{
						TeamTextureData palette = palettes[paletteId].ToObject<TeamTextureData>();
						
						texture.ApplyPalette(palette);
					}
				}		
			}
			
			if(texture == null)
			{
				texture = GetCountryTexture(textureId);
			}		

			return texture;
		}

		/// <summary>
		/// Built once from the texture keys, sorted with the default string comparer, and then
		/// reused on every later access.
		/// </summary>
		public IList<string> textureIdList
		{
			get
			{
				if(_textureIdList == null)
				{
					IDictionary<string, JToken> tempDict = textures;
					List<string> tempList = tempDict.Keys.ToList();
					tempList.Sort();
					_textureIdList = tempList;
				}
				
				return _textureIdList;		
			}
		}

		public IList<string> paletteIdList
		{
			get
			{
				if(_paletteIdList == null)
				{
					IDictionary<string, JToken> tempDict = palettes;
					List<string> tempList = tempDict.Keys.ToList();
					tempList.Sort();
					_paletteIdList = tempList;
				}
				
				return _paletteIdList;		
			}
		}

		public LazyJObject<TeamTextureData> Countries
		{
			get
			{
				if(_Countries == null)
				{
					_Countries = new LazyJObject<TeamTextureData>(countries);
				}
				return _Countries;
			}
		}

		public LazyJObject<TeamTextureData> Textures
		{
			get
			{
				if(_Textures == null)
				{
					_Textures = new LazyJObject<TeamTextureData>(textures);
				}
				return _Textures;
			}
		}

		public LazyJObject<TeamTextureData> Palettes
		{
			get
			{
				if(_Palettes == null)
				{
					_Palettes = new LazyJObject<TeamTextureData>(palettes);
				}
				return _Palettes;
			}
		}
	}
}
