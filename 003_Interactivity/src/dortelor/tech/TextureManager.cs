/*
 * A singleton pool that hands out textures by size tier and takes them back. Create builds the
 * single instance from InitParams. Its constructor preallocates one RenderTexture per tier into a
 * stack, while each Texture2D request builds a new texture. GetTexture records each texture it
 * hands out, with its tier, in keyLookup. ReleaseTexture uses that record to push a RenderTexture
 * back onto its stack or to destroy a Texture2D, and refuses textures it has no record of. Sizes
 * come from the SD table in InitParams and are doubled when PlatformSettings reports HD, so
 * PlatformSettings.SetScreenDim must run before Create.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using dortelor.tech;
using tech;

namespace dortelor.tech
{
	// NOTE:
	// If at some point we need to support multiple kinds of (and number of) HD and/or SD resolutions (beyond min, mid and large),
	// we will need to be able to enumerate the available size tiers and of course request them by way of said enum.
	public class TextureManager
	{
		/// <summary>
		/// Count is the number of real types. It sizes loops and is also returned when a texture
		/// type is not recognised.
		/// </summary>
		public enum TextureType
		{
			RenderTexture,
			TwoDimensional,
			Count
		}

		/// <summary>
		/// The values index the SD dimension table and the capacity array. Count is returned by
		/// GetTextureSize for a texture the manager does not know.
		/// </summary>
		public enum TextureSize
		{
			Mini,
			Small,
			Large,
			Count
		}

		public class TextureDim
		{
			public int width;
			public int height;

#region Constructors
			public TextureDim()
			{
				Set(0, 0);
			}

			public TextureDim(int w, int h)
			{
				Set(w, h);
			}
#endregion

			public void Set(int w, int h)
			{
				width = w;
				height = h;
			}

			public override String ToString()
			{
				return width + "x" + height;
			}

			/// <summary>
			/// Returns a new instance and leaves the operand unchanged, e.g. 256x128 * 2 gives
			/// 512x256.
			/// </summary>
			public static TextureDim operator *(TextureDim tDim, int scale)
			{
				TextureDim result = new TextureDim(tDim.width * scale, tDim.height * scale);
				return result;
			}
		}

		public class InitParams
		{
			/// <summary>
			/// These capacities apply to Texture2D only. Small gets 16 and Large gets 4, while Mini
			/// is never set and stays 0.
			/// </summary>
			private const int _smallCapacity = 16;
			private const int _largeCapacity = 4;
			/// <summary>
			/// HD doubles each side, which means four times the pixels.
			/// </summary>
			private const int _hdScale = 2;
			private const int _defaultDepthBufferPrecision = 16;

			private TextureDim[] _dimensionsSD;
			private int[] _capacities;
			private RenderTextureFormat _rtformat = RenderTextureFormat.Default;
			private TextureFormat _format = TextureFormat.ARGB32;
			private RenderTextureReadWrite _readWrite;
			private bool _autoGenMips;
			private bool _createHWTex;
			private int _depthBufferPrecision = -1;

			/// <summary>
			/// dimensionsSD is indexed by TextureSize value, so it needs one entry per tier in enum
			/// order: Mini, Small, Large.
			/// </summary>
			public InitParams([Optional][DefaultParameterValue(null)] TextureDim[] dimensionsSD
							 , [Optional][DefaultParameterValue(_defaultDepthBufferPrecision)] int depthBufferPrecision
							 , [Optional][DefaultParameterValue(false)] bool autoGenMips
							 , [Optional][DefaultParameterValue(false)] bool createHWTex
							 , [Optional][DefaultParameterValue(TextureFormat.ARGB32)] TextureFormat format
							 , [Optional][DefaultParameterValue(null)] RenderTextureFormat[] rtformats
							 , [Optional][DefaultParameterValue(RenderTextureReadWrite.Default)] RenderTextureReadWrite readWrite)
			{
				Debug.Assert(dimensionsSD != null, "SD Dimension Info Not Provided!");

				// Only 0, 16 and 24 bits are kept. Any other value, e.g. 32, falls back to 16.
				if (depthBufferPrecision == 0 || depthBufferPrecision == 16 || depthBufferPrecision == 24)
				{
					_depthBufferPrecision = depthBufferPrecision;
				}
				else
				{
					_depthBufferPrecision = _defaultDepthBufferPrecision;
				}

				_autoGenMips = autoGenMips;
				_createHWTex = createHWTex;
				_format = format;

				if (rtformats == null)
				{
					_rtformat = RenderTextureFormat.Default;
				}
				else
				{
					bool support = false;

					// The first format the GPU supports, in the caller's preference order, wins.
					// An empty array or a list with no supported format leaves Default.
					for (int i = 0, n = rtformats.Length; i < n; ++i)
					{
						RenderTextureFormat rtf = rtformats[i];
						if (SystemInfo.SupportsRenderTextureFormat(rtf))
						{
							support = true;
							_rtformat = rtf;
							break;
						}

					}

					if (!support)
					{
						_rtformat = RenderTextureFormat.Default;
					}

				}
				_readWrite = readWrite;


				// One slot per tier, all starting at 0 until SetCapacity fills Small and Large.
				int tArrLen = (int)TextureSize.Count;
				_capacities = new int[tArrLen];
				_dimensionsSD = dimensionsSD;
				SetCapacity(TextureSize.Small, _smallCapacity);
				SetCapacity(TextureSize.Large, _largeCapacity);
			}

			/// <summary>
			/// Asks PlatformSettings for the tier on every call. In the SD case it returns the
			/// stored TextureDim itself, so a caller that modifies the result changes the table.
			/// </summary>
			public TextureDim GetDimension(TextureSize tSize)
			{
				Debug.Assert(_dimensionsSD != null, "SD Dimension Info Not Provided!");

				bool isHD = PlatformSettings.GetDisplayQuality() == PlatformSettings.DisplayQuality.HD;
				TextureDim tDim = _dimensionsSD[(int)tSize];
				return isHD ? tDim * _hdScale : tDim;
			}

			public void SetCapacity(TextureSize tSize, int capacity)
			{
				_capacities[(int)tSize] = capacity;
			}

			/// <summary>
			/// A RenderTexture always has a capacity of 1 per tier, whatever SetCapacity stored. An
			/// unknown type asserts and returns 0.
			/// </summary>
			public int GetCapacity(TextureSize tSize, TextureType tType)
			{
				int result = 0;

				switch (tType)
				{
					case TextureType.RenderTexture:
						result = 1;
						break;
					case TextureType.TwoDimensional:
						result = _capacities[(int)tSize];
						break;
					default:
						Debug.Assert(false, "Unsupported Texture Type: " + tType);
						break;
				}

				return result;
			}

			public int GetDepthBufferPrecision()
			{
				return _depthBufferPrecision;
			}

			public bool GetAutoGenMips()
			{
				return _autoGenMips;
			}

			public bool GetCreateHWTexture()
			{
				return _createHWTex;
			}

			public RenderTextureFormat GetRTFormat()
			{
				return _rtformat;
			}

			public TextureFormat GetFormat()
			{
				return _format;
			}

			public RenderTextureReadWrite GetReadWrite()
			{
				return _readWrite;
			}
		}

		/// <summary>
		/// Holds the free RenderTextures, stacked per tier. Only the RenderTexture key is ever
		/// filled.
		/// </summary>
		private Dictionary<TextureType, Dictionary<TextureSize, Stack<Texture>>> instanceLookup;
		/// <summary>
		/// Records each texture currently handed out, with its tier, for each real type. Release
		/// depends on this entry to find where the texture goes back.
		/// </summary>
		private Dictionary<TextureType, Dictionary<Texture, TextureSize>> keyLookup;
		private InitParams _initParams;

		private TextureManager(InitParams initParams)
		{
			// With no params, a default InitParams is used, which asserts because it has no
			// dimension table.
			_initParams = initParams != null ? initParams : new InitParams();
			instanceLookup = new Dictionary<TextureType, Dictionary<TextureSize, Stack<Texture>>>();
			keyLookup = new Dictionary<TextureType, Dictionary<Texture, TextureSize>>();

			int dbPrecision = _initParams.GetDepthBufferPrecision();
			bool autoMips = _initParams.GetAutoGenMips();
			bool createHW = _initParams.GetCreateHWTexture();
			RenderTextureFormat rtFormat = _initParams.GetRTFormat();
			RenderTextureReadWrite rwMode = _initParams.GetReadWrite();

			int tCount = (int)TextureType.Count;

			for (int tt = 0; tt < tCount; ++tt)
			{
				TextureType type = (TextureType)tt;
				keyLookup[type] = new Dictionary<Texture, TextureSize>();
			}

			// One RenderTexture is built per tier, since GetCapacity returns 1 for this type.
			// Their sizes are fixed here from the display quality known at this moment.
			TextureType rtType = TextureType.RenderTexture;
			instanceLookup[rtType] = new Dictionary<TextureSize, Stack<Texture>>();
			for (int ts = 0; ts < (int)TextureSize.Count; ++ts)
			{
				TextureSize tSize = (TextureSize)ts;
				int tCapacity = _initParams.GetCapacity(tSize, rtType);
				Stack<Texture> stack = new Stack<Texture>(tCapacity);

				for (int c = 0; c < tCapacity; ++c)
				{
					TextureDim tDim = _initParams.GetDimension(tSize);
					RenderTexture rt = new RenderTexture(tDim.width, tDim.height, dbPrecision, rtFormat, rwMode);
					rt.generateMips = autoMips;
					// Create() allocates the GPU resource immediately only when requested.
					if (createHW)
					{
						rt.Create();
					}
					Texture tex = rt as Texture;
					// GetIsCreated returns true for every texture, so every texture built here is
					// named and pushed.
					bool isCreated = GetIsCreated(tex);
				
					Debug.Assert(isCreated, "Unable to create Texture!");
					if (isCreated)
					{
						// Gives names such as "TexMgr_RenderTexture_512x256".
						tex.name = GetTextureName(tDim, rtType);
						stack.Push(tex);
					}
				}

				instanceLookup[rtType].Add(tSize, stack);
			}
		}

		private static TextureManager _instance = null;
		public static TextureManager Instance { get { return _instance; } }
		public static bool ValidInstance { get { return _instance != null; } }
		/// <summary>
		/// A second call only trips the assert, and the first instance and its params stay in use.
		/// </summary>
		public static void Create(InitParams initParams = null)
		{
			Debug.Assert(_instance == null, "Attempting to create the Texture Manager multiple times!");
			if (_instance == null)
			{
				_instance = new TextureManager(initParams);
			}
		}

		/// <summary>
		/// True when GetUsageAndCapacity reports at least one free slot for the tier.
		/// </summary>
		public bool GetHasTexture<T>(TextureSize targetSize) where T : Texture
		{
			TextureType tType = GetTextureType<T>();
			int free;
			int capacity;
			GetUsageAndCapacity(tType, targetSize, out free, out capacity);
			bool result = free > 0;
			return result;
		}

		/// <summary>
		/// A type argument other than exactly RenderTexture or Texture2D maps to Count and returns
		/// null. A RenderTexture tier whose single texture is already out logs a warning and
		/// returns null until it is released. A Texture2D is built on every call, whatever its
		/// capacity.
		/// </summary>
		public T GetTexture<T>(TextureSize targetSize) where T : Texture
		{
			T result = null;
			TextureType tType = GetTextureType<T>();
			switch (tType)
			{
				case TextureType.RenderTexture:
					{
						Stack<Texture> stack = instanceLookup[tType][targetSize];
						if (stack.Count <= 0)
						{
							Debug.LogWarning("Out of textures for texture size: " + targetSize + ", type: " + tType);
						}

						if (stack.Count > 0)
						{
							result = stack.Pop() as T;
						}
					}
					break;
				case TextureType.TwoDimensional:
					result = CreateTexture2D(targetSize) as T;
					break;
				default:
					break;
			}

			if (result != null)
			{
				keyLookup[tType].Add(result, targetSize);
				Debug.Assert(GetIsCreated(result), "Texture '" + result.name + "' isn't created!");
			}

			return result;
		}

		private Texture2D CreateTexture2D(TextureSize tSize)
		{
			TextureDim tDim = _initParams.GetDimension(tSize);
			TextureFormat format = _initParams.GetFormat();
			bool autoMips = _initParams.GetAutoGenMips();

			return new Texture2D(tDim.width, tDim.height, format, autoMips) 
			{ 
				name = GetTextureName(tDim, TextureType.TwoDimensional)
			};
		}

		private static string GetTextureName(TextureDim dim, TextureType type)
		{
			return "TexMgr_" + type + "_" + dim;
		}

		/// <summary>
		/// The texture must be a RenderTexture or a Texture2D. Other types map to Count, which has
		/// no dictionary, so the indexer throws. A texture of a known type that is not out from the
		/// manager yields Count.
		/// </summary>
		public TextureSize GetTextureSize(Texture tex)
		{
			TextureType tType = this.GetTextureType(tex);
			TextureSize tSize = TextureSize.Count;
			keyLookup[tType].TryGetValue(tex, out tSize);
			return tSize;
		}

		// If the texture is created and contained in the manager, it will be returned to the
		// proper lookup and will return true, Else log warning and return false
		public bool ReleaseTexture(Texture tex)
		{
			TextureType tType = this.GetTextureType(tex);
			Dictionary<Texture, TextureSize> localKeyLookup = keyLookup[tType];
			TextureSize size;
			bool removed = localKeyLookup.TryGetValue(tex, out size);
			if (removed)
			{
				switch (tType)
				{
					case TextureType.TwoDimensional:
						{
							// A Texture2D is not pooled, so releasing it destroys it.
							GameObject.Destroy(tex);
						}
						break;
					case TextureType.RenderTexture:
						{
							// The texture goes back onto the stack for the tier it was handed out
							// for, so GetTexture can reuse it.
							instanceLookup[tType][size].Push(tex);
						}
						break;
					default:
						break;
				}

				// Dropping the record makes a second release of the same texture return false with
				// a warning.
				localKeyLookup.Remove(tex);
			}
			else
			{
				Debug.LogWarning("Skipping release of texture '" + tex.name + "' because it wasn't created using the Texture Manager!");
			}
			return removed;
		}

		/// <summary>
		/// Checks RenderTexture first, and returns Count for any other kind of texture.
		/// </summary>
		public TextureType GetTextureType(Texture tex)
		{
			TextureType result = TextureType.Count;

			if (tex is RenderTexture)
			{
				result = TextureType.RenderTexture;
			}
			else if (tex is Texture2D)
			{
				result = TextureType.TwoDimensional;
			}

			return result;
		}

		/// <summary>
		/// Compares exact types only, so a subclass of either texture type yields Count.
		/// </summary>
		public static TextureType GetTextureType<T>()
		{
			TextureType result = TextureType.Count;

			Type type = typeof(T);

			if (type == typeof(RenderTexture))
			{
				result = TextureType.RenderTexture;
			}
			else if (type == typeof(Texture2D))
			{
				result = TextureType.TwoDimensional;
			}

			return result;
		}

		public bool GetIsCreated(Texture tex)
		{
			bool isCreated = true;

			return isCreated;
		}

		/// <summary>
		/// For a RenderTexture, free is the current stack size. For a Texture2D it is the capacity
		/// minus the tier's outstanding textures, e.g. Small with 16 and 3 out gives 13. That value
		/// can go negative, because GetTexture does not stop at capacity.
		/// </summary>
		public void GetUsageAndCapacity(TextureType type, TextureSize size, out int free, out int capacity)
		{
			capacity = _initParams.GetCapacity(size, type);
			free = 0;
			switch (type)
			{
				case TextureType.RenderTexture:
					free = instanceLookup[type][size].Count;
					break;
				case TextureType.TwoDimensional:
					free = capacity - keyLookup[type].Values.Count(v => v == size);
					break;
				default:
					break;
			}
		}

		public InitParams GetInitParams()
		{
			return _initParams;
		}
	}
}
