using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// The colliders on a character's skeleton (below this object). They stay off until ApplyType
	/// turns them on; Reset turns them off again.
	/// </summary>
	public class skeletonColliders : MonoBehaviour
	{
		public void ApplyType()
		{
			SetCollidersEnabled(true);
		}

		public void Reset()
		{
			SetCollidersEnabled(false);
		}

		private void SetCollidersEnabled(bool enable)
		{
			Collider[] colliders = GetComponentsInChildren<Collider>(true);
			for (int i = 0; i < colliders.Length; i++)
			{
				if (colliders[i].gameObject != gameObject)
				{
					colliders[i].enabled = enable;
				}
			}
		}
	}
}
