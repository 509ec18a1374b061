using UnityEngine;
/// <summary>
/// Used for hero message cards to call player card view update
/// </summary>
/// <remarks>
/// @ingroup common
/// </remarks>
public class PlayerCardViewUpdate : MonoBehaviour {
	private System.Action _cb;


	public void SetUpdateCallback(System.Action callback){
		_cb = callback;
	}
	/// <summary>
	/// The callback runs every frame for as long as it is set. Pass null to stop it.
	/// </summary>
	void Update () {
		if (_cb != null){
			_cb();
		}
	}
}
