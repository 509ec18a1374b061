/*
 * Raises a delegate with the entering object whenever a collider enters this trigger, optionally
 * only for colliders with a given tag.
 */
using UnityEngine;

namespace Interactivity
{
	public delegate void TriggerVolumeEventHandler(GameObject go);
	
	public class TriggerVolumeScript : MonoBehaviour {
	
	
		#region component-references
		#endregion
		#region variables
		#endregion
		
		#region unity-11
		#endregion
		
		#region public-methods

	    #region public-vars
	    
	    // public events! Add or remove other events through hierarchy as needed

		public TriggerVolumeEventHandler TriggerVolumeEvent;
		
		/// <summary>
		/// Empty means no filtering; any other value must match the entering collider's tag.
		/// </summary>
		public string TagFilter = string.Empty;
	    #endregion
		
		
		void Start () {
		}
		
		void Update () {
		}
		
		void OnTriggerEnter (Collider collider) {
			if(TagFilter == string.Empty || collider.CompareTag(TagFilter)){
				// Null when nothing has subscribed, so the call is skipped.
				if (TriggerVolumeEvent != null)
				{
					TriggerVolumeEvent(collider.gameObject);
				}
			}
		}
		#endregion
		
		#region private-methods
		#endregion
		
	}
}
