using UnityEngine;

namespace Interactivity
{
  /// <summary>
  /// A handler/event sent when the trajectory of a ball is predicted.
  /// </summary>
	public delegate void TrajectoryPredictedEventHandler(TrajectoryPredictor3D trajPredictorScript);

}
