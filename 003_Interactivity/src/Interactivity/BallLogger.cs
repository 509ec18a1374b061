
namespace Interactivity
{
	using System;
	
	using Random = UnityEngine.Random;
	
	/// <summary>
	///     Make it easier to log step-by-step for debugging. These can be no-ops in production.
	/// </summary>
	public static class BallLogger
	{
		//===============================================================================
		public static void Log(string format, params object[] args)
		{
		}
		
		//===============================================================================
		public static void LogStep(string format, params object[] args)
		{
		}
		
	} // class BallLogger
} // namespace Interactivity
