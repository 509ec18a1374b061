/*
 * While enabled, pushes its public TimeScale to the time keeper every frame. On enable it records
 * Time.timeScale, and on disable it hands that saved value back.
 */
using UnityEngine;

public class TimeScaleControl : MonoBehaviour
{
	#region variables
	#endregion

	#region Properties
	#endregion

	float SavedTimeScale;
	public float TimeScale = 1;

	void Start() 
	{
	}

	void OnEnable()
	{
		Debug.Log("TimeScale Controller ON!");
		SavedTimeScale = Time.timeScale;
	}
	
	void OnDisable()
	{
		Debug.Log("TimeScale Controller OFF!");
		TimeKeeperScript.Get().SetTimeScale(SavedTimeScale);
	}
	void Update()
	{
		TimeKeeperScript.Get().SetTimeScale(TimeScale);
	}
}
