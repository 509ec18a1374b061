using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// The character bones a shadow is drawn from. GameScript points them at the joints of the
	/// character model that replaces the original.
	/// </summary>
	public class AssignCharacterShadowTransforms : MonoBehaviour
	{
		public Transform Head;
		public Transform Pelvis;
		public Transform LeftLeg;
		public Transform RightLeg;
	}
}
