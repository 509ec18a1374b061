/*
 * Starts a match flow from the card-select screen's init parameters. Regular resets the match with
 * both squads, initialises the UI and runs the moment states, while Skip passes the parameters to
 * the registered card-select screen's InitMatchFlowState coroutine.
 */
using UnityEngine;
using System;
using ZendaTro;


using dalnevex.soccer;

public class UIScreen_MatchFlow : UIScreen
{
	[SerializeField] private MatchFlowBehaviour MatchFlow;
	[SerializeField] private MatchFlowUIBehaviour MatchFlowUI;

	protected void Start()
	{

	}


	protected override void OnSetup(IModel model, bool cachedModel)
	{
		var initParams = (UIScreen_MatchFlowCardSelect.InitParams)model;
		switch (initParams.Version)
		{
			case MatchFlowUtil.Version.Regular:
			{
				MatchFlow.Reset(initParams.Players, initParams.Opponents);
				MatchFlowUI.Init();
				MatchFlow.Run(initParams.MomentStates);
			}
			break;
			case MatchFlowUtil.Version.Skip:
			{
				ScreenManager.ScreenInfo screenInfo = ScreenManager.Instance.GetScenes()[Scenes.MatchFlowCardSelect];
				UIScreen_MatchFlowCardSelect screen = (UIScreen_MatchFlowCardSelect)screenInfo.Screen;

				// Started through CoroutineManager rather than on this screen.
				CoroutineManager.StartCoroutine(screen.InitMatchFlowState(initParams, this));

			}
			break;
			default:
				Debug.Assert(false, "Unsupported Version: " + initParams.Version.ToString());
				break;
		}
	}
}
