using UnityEngine;

public class CameraBlend : MonoBehaviour 
{
	float m_BlendTime;
	float m_CurrentBlendTime;
	System.Action m_Callback;
	bool m_Active;

	GameObject BlendFromCamera;
	GameObject BlendToCamera;

	private float	startFOV;
	private float	targetFOV;

	// Use this for initialization
	void Awake ()
	{
		m_CurrentBlendTime = 0;
		m_Active = false;

		// Create dummy cameras to blend between
		// The blender (this) will blend the camera (position and rotation)
		// of these dummy cameras, and set this camera to the same position and rotation.
		BlendFromCamera = new GameObject("BlendFromCamera");
		BlendFromCamera.transform.parent = this.transform.parent;
		BlendToCamera = new GameObject("BlendToCamera");
		BlendToCamera.transform.parent = this.transform.parent;
	}
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(m_Active)
		{
			//blend here
			m_CurrentBlendTime += TimeKeeperScript.Get().realDeltaTime;
			// A blend time of zero gives infinity or NaN here; infinity ends the blend on the
			// first frame.
			float per = m_CurrentBlendTime / m_BlendTime;
			
			if(per > 1.0f)
			{
				m_Active = false;
				per = 1.0f;
			}
						
			BlendCamera(this.gameObject, BlendFromCamera.transform, BlendToCamera.transform, per);
			camera.fieldOfView = Mathf.Lerp(startFOV, targetFOV, per);
			// The callback runs after the final pose is set, so a blend it starts begins there.
			if(!m_Active && m_Callback != null){
				m_Callback();	
			}
		}
	}

	void DoCut(Camera targetCam)
	{
		this.gameObject.transform.rotation = targetCam.transform.rotation;
		this.gameObject.transform.position = targetCam.transform.position;
	}

	/// <summary>
	/// Snapshots both poses so the blend ignores later movement of the target. A newFOV of zero
	/// keeps the current field of view.
	/// </summary>
	public void StartBlend(Transform targetTransform, System.Action callbackFunction, float blendTime = 0, float newFOV = 0)
	{
		// set up camera to transition from the current position/rotation
		// to the target position/rotation over a specified time, in seconds
		BlendFromCamera.transform.position = this.gameObject.transform.position;
		BlendFromCamera.transform.rotation = this.gameObject.transform.rotation;

		BlendToCamera.transform.position = targetTransform.position;
		BlendToCamera.transform.rotation = targetTransform.rotation;

		m_CurrentBlendTime = 0;
		m_BlendTime = blendTime;
		m_Active = true;
		m_Callback = callbackFunction;

		startFOV = camera.fieldOfView;
		targetFOV = startFOV;
		if (newFOV != 0)
		{
			targetFOV = newFOV;
		}
	}

	/// <summary>
	/// Same set-up as StartBlend with no new field of view, but leaves the blend off until
	/// StartBlend() is called.
	/// </summary>
	public void SetupBlend(Transform targetTransform, System.Action callbackFunction, float blendTime = 0)
	{
		// set up camera to transition from the current position/rotation
		// to the target position/rotation over a specified time, in seconds
		BlendFromCamera.transform.position = this.gameObject.transform.position;
		BlendFromCamera.transform.rotation = this.gameObject.transform.rotation;
		
		BlendToCamera.transform.position = targetTransform.position;
		BlendToCamera.transform.rotation = targetTransform.rotation;
		
		m_CurrentBlendTime = 0;
		m_BlendTime = blendTime;
		m_Callback = callbackFunction;
		startFOV = targetFOV = camera.fieldOfView;
	}
	
	public void StartBlend()
	{
		m_Active = true;
	}
	
	/// <summary>
	/// Blend the current cameras rotation and position between the start and target transforms by the given factor.
	/// </summary>
	/// <param name='activeCam'>
	/// Camera whose rotation will be changed (where the player's view will be).
	/// </param>
	/// <param name='startTransform'>
	/// Starting transform.
	/// </param>
	/// <param name='targTransform'>
	/// Desired transform.
	/// </param>
	/// <param name='fBlendFactor'>
	/// Blend factor.
	/// </param>
	void BlendCamera(GameObject activeCam, Transform startTransform, Transform targTransform, float fBlendFactor)
	{
		activeCam.transform.rotation = Quaternion.Slerp(startTransform.rotation, targTransform.rotation, fBlendFactor);
		// Position eases with a sine curve while rotation slerps linearly, so the two can arrive
		// at different rates.
		activeCam.transform.position = Mathfx.Sinerp(startTransform.position, targTransform.position, fBlendFactor);
	}

}
