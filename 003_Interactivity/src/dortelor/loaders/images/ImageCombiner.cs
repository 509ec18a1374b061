using UnityEngine;
using ZendaTro;

namespace dortelor.loaders.images
{
    /// <summary>
    /// Colour conversion for the team texture and UI tinting code.
    /// </summary>
    public static class ImageCombiner
    {
        public static Color32 ToUnityColor(ColorData color)
        {
            return (Color32)color.ToUnityColor();
        }
    }
}
