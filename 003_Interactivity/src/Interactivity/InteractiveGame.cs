namespace Interactivity
{
	public static class InteractiveGame
	{
		/// <summary>
		/// Goal zones a shot can be aimed at. There are nine normal zones.
		/// </summary>
		public enum Zones
		{
			TopOutsideLeft,
			TopOutsideRight,
			BottomPostLeft,
			BottomPostRight,
			ShootClip,
			NumAllNormalZones = 9
		}
	}
}
