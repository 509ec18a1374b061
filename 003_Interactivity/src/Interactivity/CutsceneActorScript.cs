using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Sits on an NIS actor. It keeps the actor's team role for role based scenes and raises
	/// CutsceneOverEvent once, when the actor's "NIS" animator state has played to its end.
	/// </summary>
	public class CutsceneActorScript : MonoBehaviour
	{
		public event CutsceneOverEventHandler CutsceneOverEvent;

		private string mActorRole = string.Empty;
		private bool bCutsceneOver;

		public void SetActorRole(string role)
		{
			mActorRole = role;
			bCutsceneOver = false;
		}

		void Update()
		{
			if (bCutsceneOver)
			{
				return;
			}

			Animator anim = GetComponent<Animator>();
			if (anim == null)
			{
				return;
			}

			AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
			if (state.IsName("NIS") && state.normalizedTime >= 1.0f)
			{
				bCutsceneOver = true;
				if (CutsceneOverEvent != null)
				{
					CutsceneOverEvent();
				}
			}
		}
	}
}
