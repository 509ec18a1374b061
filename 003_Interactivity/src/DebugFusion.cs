/*
 * Debug hook that, when clicked, asks the GameStateManager to run the Fuse transform on base
 * player "test1" with a hard-coded fodder list, expecting PlayerProgressionResults back.
 */
using ZendaTro;
using System.Collections.Generic;
using TransformApi = ZendaTro.TransformApi;

public class DebugFusion : UnityEngine.MonoBehaviour
{
	public DebugFusion()
	{
	}
	
	void Fuse()
	{
		dalnevex.soccer.GameStateManager gsm_instance = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;
		List<string> pids = new List<string>{"p1, p2, p3, p4",};
		// FuseParams is declared without new and filled field by field, so it is a value type and
		// both fields must be set before it is passed.
		TransformApi.FuseParams par;
		par.basePlayerID = "test1";
		par.fodderPlayerIDs = pids;
		gsm_instance.DoTransformWithResult<PlayerProgressionResults, TransformApi.FuseParams>(TransformApi.Fuse, par);
	}
	
	void OnClick()
	{
		Fuse();
	}
}
