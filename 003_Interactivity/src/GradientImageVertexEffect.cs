using UnityEngine;

/// <summary>
/// Tints the vertices of the image on the same object with a gradient from one colour to another.
/// </summary>
public class GradientImageVertexEffect : MonoBehaviour
{
	[SerializeField] private Color32 colourFrom = new Color32(255, 255, 255, 255);
	[SerializeField] private Color32 colourTo = new Color32(255, 255, 255, 255);

	public void SetColours(Color32 from, Color32 to)
	{
		colourFrom = from;
		colourTo = to;
	}
}
