using UnityEngine;

namespace Interactivity
{	
	public enum AimFeedbackMode
	{
		None = 0,           // no player trajectory visualization; just enemy path displays
    ShowPosition,       // ball position as ball is thrown
    ShowRadius,         // pie-shaped radius
    ShowRadiusAlt,       // ring-shaped radius
		/// <summary>
		/// Count is 4, the number of modes, and is not a mode itself.
		/// </summary>
		Count
	};
}
