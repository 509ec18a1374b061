using UnityEngine;

// @NOTE: We need this because other platform exists in the unity engine
namespace ZendaTro
{
	public enum Platform
	{
		ios,
		android,
		pc
	}


namespace Util
{
	public static class Platform
	{
		/// <summary>
		/// Only Android and iPhone have their own codes; every other runtime platform, the editor
		/// included, maps to pc.
		/// </summary>
		public static ZendaTro.Platform ConvertRuntimePlatform(RuntimePlatform platform)
		{
			switch (platform)
			{
				case RuntimePlatform.Android: 
					return ZendaTro.Platform.android;
	
				case RuntimePlatform.IPhonePlayer: 
					return ZendaTro.Platform.ios;
	
				default: // We don't have any other platform at this moment.
					return ZendaTro.Platform.pc;
			}
		}
	}
	}
}
