using UnityEngine;

public partial class CardBattleFlow
{
	/// <summary>
	/// Adds one object's own box to fullBounds: its renderer's bounds, or for a UI element the box
	/// through its world corners. The first box found sets fullBounds and validBounds; later ones
	/// grow it. An object with neither adds nothing.
	/// </summary>
	void EncapsulateObjectBounds(GameObject obj, ref bool validBounds, ref Bounds fullBounds)
	{
		Bounds objBounds;
		Renderer objRenderer = obj.GetComponent<Renderer>();
		RectTransform rectTransform = obj.GetComponent<RectTransform>();
		if (objRenderer != null)
		{
			objBounds = objRenderer.bounds;
		}
		else if (rectTransform != null)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			objBounds = new Bounds(corners[0], Vector3.zero);
			for (int i = 1; i < corners.Length; ++i)
			{
				objBounds.Encapsulate(corners[i]);
			}
		}
		else
		{
			return;
		}

		if (validBounds)
		{
			fullBounds.Encapsulate(objBounds);
		}
		else
		{
			fullBounds = objBounds;
			validBounds = true;
		}
	}
}
