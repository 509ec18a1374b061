using UnityEngine;

/// <summary>
/// Dialog that shows a spinner until its condition is met, then closes itself.
/// </summary>
public class ModalDialog_WaitingSpinner : UI_Custom_Modal_Dialog
{
	public delegate bool WatingFinished();

	public WatingFinished SpinnerFinishedCondition;

	void Update()
	{
		if (SpinnerFinishedCondition != null && SpinnerFinishedCondition())
		{
			SpinnerFinishedCondition = null;
			GetComponentInParent<UI_Modal_Dialog>().ForceClose();
		}
	}
}
