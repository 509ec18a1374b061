using UnityEngine.UI;

/// <summary>
/// An Image drawn as a parallelogram, used for the slanted banners and labels.
/// </summary>
public class SkewedImage : Image
{
}
