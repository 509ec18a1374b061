/*
 * Pins one main child object and any number of named decorations to parent transforms, re-placing
 * them every LateUpdate so they follow moving or animated parents. Attach stores the child with an
 * offset in the parent's local axes and makes its rigidbody kinematic, and Detach restores that
 * flag. Decorations live in a dictionary keyed by object name, each with its own parent, offset
 * and attachment type. UpdateAttachment places the child first, then every decoration.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Interactivity
{
	public class AttachObjectScript : MonoBehaviour
	{
		/// <summary>
		/// Chooses how UpdateAttachment places a decoration; the main child uses bMatchOrientation
		/// instead.
		/// </summary>
		public enum Attachment_Types
		{
			ATTACH_POSITION = 0,
			ATTACH_POSITION_AND_ROTATION,
			ATTACH_POSITION_ON_FLOOR
		};	
	
		private Transform mParent = null;
		private GameObject mChild = null;
		private Vector3 mOffset = Vector3.zero;
		private bool bMatchOrientation = false;
		/// <summary>
		/// The rigidbody's isKinematic value from before Attach forced it on, so Detach can put it
		/// back.
		/// </summary>
		private bool mChildIsKinematic = false;

		private class DecorationRefs
		{
			public Transform mParent = null;
			public GameObject mDecoration = null;
			public Vector3 mOffset = Vector3.zero;
			public Attachment_Types mAttachType = Attachment_Types.ATTACH_POSITION_AND_ROTATION;
		};
		
		/// <summary>
		/// Keyed by the decoration's name at the time it was added, which is the key the ByName
		/// methods look up.
		/// </summary>
		private Dictionary<string, DecorationRefs> mDecorations = new Dictionary<string, DecorationRefs>();
		
		public void Attach(GameObject child, Transform parent, bool matchOrientation)
		{
			Debug.Log("Attach Object (" + child.ToString() + "), to (" + parent.ToString() + ")", "Interactivity");
			Attach(child, parent, Vector3.zero, matchOrientation);			
		}

		public void Attach(GameObject child, Transform parent, Vector3 localOffset, bool matchOrientation)
		{
			mChild = child;
			mParent = parent;
			mOffset = localOffset;
			
			// Kinematic keeps physics from moving the child while it is placed by hand each frame.
			if(mChild.rigidbody != null)
			{
				mChildIsKinematic = mChild.rigidbody.isKinematic;
				mChild.rigidbody.isKinematic = true;
			}
			
			bMatchOrientation = matchOrientation;
			UpdateAttachment();	
		}

		public List<GameObject> GetAllAttachments()
		{
			List<GameObject> attachments = new List<GameObject>();
			
			foreach(KeyValuePair<string,DecorationRefs> entry in mDecorations)
			{
				attachments.Add(entry.Value.mDecoration);
			}
			
			if (mChild != null)
			{
				attachments.Add (mChild);
			}
			
			return attachments;
		}
		
		public void Detach(Vector3 direction = new Vector3(), float speed = 0)
		{
			if(mChild.rigidbody != null)
			{
				mChild.rigidbody.isKinematic = mChildIsKinematic;
			}

			if(mChild != null && mChild.rigidbody != null)
			{
				// At zero or less speed the child is left at rest; otherwise only the direction of
				// the vector matters, since it is normalized.
				if(speed > 0)
				{
					mChild.rigidbody.velocity = direction.normalized * speed;
				}
				else
				{
					mChild.rigidbody.velocity = Vector3.zero;
				}
			}

			Debug.Log("Detach Object (" + mChild.ToString() + "), from (" + mParent.ToString() + ")", "Interactivity");
			Debug.Log("Detaching, Child Pos = " + mChild.transform.position.ToString() + ", Child Vel = " + (mChild.rigidbody != null ? mChild.rigidbody.velocity.ToString() : "none") + "Parent Pos = " + mParent.transform.position.ToString(), "Interactivity");

			mChild = null;
            mParent = null;
			mOffset = Vector3.zero;
		}
		
		/// <summary>
		/// Drops references only: objects stay where they were last placed and the child's
		/// rigidbody keeps its current isKinematic value.
		/// </summary>
		public void DetachAll()
		{
			mChild = null;
            mParent = null;
			mOffset = Vector3.zero;
			
			mDecorations.Clear();
		}
		
		public void DestroyAll()
		{
			foreach(KeyValuePair<string,DecorationRefs> entry in mDecorations)
			{
				Destroy(entry.Value.mDecoration);
			}
			
			DetachAll();
		}	

		/// <summary>
		/// An object already present, matched by reference, only gets new parent, offset and type,
		/// and the early return skips UpdateAttachment, so the change shows at the next LateUpdate.
		/// A different object whose name is already a key makes Dictionary.Add throw.
		/// </summary>
		public void AttachDecoration(GameObject decoration, Transform parent, Vector3 offset = new Vector3(),
				Attachment_Types attachType = Attachment_Types.ATTACH_POSITION_AND_ROTATION)
		{	
			//check to see if decoration already exists
			foreach(KeyValuePair<string,DecorationRefs> entry in mDecorations)
			{
				if(entry.Value.mDecoration == decoration)
				{
					entry.Value.mParent = parent;
					entry.Value.mAttachType = attachType;
					entry.Value.mOffset = offset;
					return;
				}
			}
			
			DecorationRefs newDecoration = new DecorationRefs();
			
			newDecoration.mDecoration = decoration;
			newDecoration.mParent = parent;
			newDecoration.mAttachType = attachType;
			newDecoration.mOffset = offset;
			
			mDecorations.Add(decoration.name, newDecoration);
			
			UpdateAttachment();
		}
		
		public GameObject DetachDecorationByName(string decoration_name, Vector3 direction = new Vector3(), float speed = 0)
		{
			DecorationRefs decoration = null;
			if (mDecorations.TryGetValue(decoration_name, out decoration) == true)
			{
				if(speed > 0 && decoration.mDecoration.rigidbody != null)
				{
					decoration.mDecoration.rigidbody.velocity = direction.normalized * speed;
				}
				
				// A removed decoration keeps its last transform and is no longer placed.
				mDecorations.Remove(decoration_name);
				return decoration.mDecoration;
			}			
			
			return null;
		}
		
		public GameObject GetDecorationByName(string decoration_name)
		{
			DecorationRefs decoration = null;
			if (mDecorations.TryGetValue(decoration_name, out decoration) == true)
			{
				return decoration.mDecoration;
			}			
			return null;
		}
	
		// Update is called once per frame
		void LateUpdate () 
		{
			UpdateAttachment();
		}
				
		void UpdateAttachment()
		{
			if(mChild != null && mParent != null)
			{
				// The offset is turned by the parent's rotation: with the parent at (2,0,0) yawed
				// 90 degrees and offset (0,0,1), the child lands at (3,0,0).
				mChild.transform.position = mParent.position + (mParent.rotation * mOffset);

				if(bMatchOrientation)
				{
					mChild.transform.rotation = mParent.rotation;
				}
			}	
				
			foreach(KeyValuePair<string, DecorationRefs> entry in mDecorations)
			{
				if(entry.Value.mDecoration != null && entry.Value.mParent != null)
				{
					// Every decoration copies the parent's localScale, whatever its attachment
					// type.
					entry.Value.mDecoration.transform.localScale = entry.Value.mParent.transform.localScale;	
					switch(entry.Value.mAttachType)
					{
						case Attachment_Types.ATTACH_POSITION:
							{
								entry.Value.mDecoration.transform.position = entry.Value.mParent.position + (entry.Value.mParent.rotation * entry.Value.mOffset);
								break;
							}
							
						case Attachment_Types.ATTACH_POSITION_AND_ROTATION:
							{
								entry.Value.mDecoration.transform.position = entry.Value.mParent.position + (entry.Value.mParent.rotation * entry.Value.mOffset);
								entry.Value.mDecoration.transform.rotation = entry.Value.mParent.rotation;
								break;
							}

						case Attachment_Types.ATTACH_POSITION_ON_FLOOR:
							{
								// Height comes only from the rotated offset: parent at (2,5,3)
								// with no rotation and offset (0,0.1,0) gives (2,0.1,3); rotation
								// is left alone.
								entry.Value.mDecoration.transform.position = new Vector3(entry.Value.mParent.position.x, 0.0f, entry.Value.mParent.position.z) + (entry.Value.mParent.rotation * entry.Value.mOffset);
								break;
							}				
					}
				}
			}				
		}
	}
}
