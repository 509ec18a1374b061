/*
 * Maps the platform display quality to a texture size factor: 1 for SD and 2 for HD. Any other
 * value fails an assert and returns -1.
 */
using UnityEngine;


namespace dalnevex.soccer
{
	public static class TextureConfig
	{
		public static int GetSizeFactor()
		{
			int result = -1;

			switch(dortelor.tech.PlatformSettings.GetDisplayQuality())
			{
			case dortelor.tech.PlatformSettings.DisplayQuality.SD:
				result = 1;
				break;
			case dortelor.tech.PlatformSettings.DisplayQuality.HD:
				result = 2;
				break;		
			default:
				Debug.Assert(false, "Unhandled case");
				break;
			}
			
			return result;
		}
	}
}
