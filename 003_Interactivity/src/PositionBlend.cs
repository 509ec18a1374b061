/*
 * Moves this object in a straight line to a target position over a set time, using scaled or real
 * time, then calls an optional callback.
 */
using UnityEngine;

public class PositionBlend : MonoBehaviour
{

	Vector3 mBlendFromPosition;
	Vector3 mBlendToPosition;
	System.Action m_Callback = null;
	
	bool m_bActive = false;
	bool m_bRealTime = false;
	float m_fRealTimeStart = 0;
	float m_fCurrentBlendTime = 0;
	float m_fBlendTime = 0;

	// Use this for initialization
	void Start()
	{
	
	}

	/// <summary>
	/// Returns false and changes nothing while a blend is running; otherwise the blend starts from
	/// the current position.
	/// </summary>
	public bool BlendTo(Vector3 blendToPos, float blendTime, bool realTime = false, System.Action callback = null)
	{
		if (m_bActive)
		{
			return false;
		}

		mBlendFromPosition = transform.position;
		mBlendToPosition = blendToPos;

		m_bActive = true;
		m_bRealTime = realTime;
		m_fRealTimeStart = Time.realtimeSinceStartup;
		m_fCurrentBlendTime = 0.0f;
		m_fBlendTime = blendTime;
		m_Callback = callback;

		return true;
	}

	void LateUpdate()
	{
		if (m_bActive)
		{
			if (m_bRealTime)
			{
				// Real time is measured from the start of the blend rather than added up each
				// frame.
				m_fCurrentBlendTime = (Time.realtimeSinceStartup - m_fRealTimeStart);
			}
			else
			{
				m_fCurrentBlendTime += Time.deltaTime;
			}

			// E.g. blendTime 2 after 1 s gives 0.5, halfway; the position snaps to the target only
			// once the ratio passes 1, and since m_bActive is cleared first, the callback may call
			// BlendTo again.
			float blendAmount = (m_fCurrentBlendTime / m_fBlendTime);

			// The callback runs after the final position is set and the blend has ended.
			if (blendAmount > 1.0f)
			{
				transform.position = mBlendToPosition;
				m_bActive = false;
				if (m_Callback != null)
				{
					m_Callback();
				}
				return;
			}

			transform.position = Vector3.Lerp(mBlendFromPosition, mBlendToPosition, blendAmount);
		}
	}
	
	// Update is called once per frame
	void Update()
 	{

	}
}
