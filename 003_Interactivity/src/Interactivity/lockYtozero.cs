using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Keeps this object (a character's shadow) under rootParent on the ground: it follows the
	/// root's x and z with y held at zero.
	/// </summary>
	public class lockYtozero : MonoBehaviour
	{
		public GameObject rootParent;

		void LateUpdate()
		{
			if (rootParent != null)
			{
				Vector3 rootPos = rootParent.transform.position;
				transform.position = new Vector3(rootPos.x, 0.0f, rootPos.z);
			}
		}
	}
}
