using UnityEngine;

namespace Interactivity
{
  /// <summary>
  /// A handler/event sent when the trajectory of a ball is predicted.
  /// </summary>
	public delegate void TrajectoryPredictedEventHandler(TrajectoryPredictor3D trajPredictorScript);

	/// <summary>
	/// Predicts a ball's flight under a constant acceleration. The start point and the launch
	/// direction are this object's position and forward; velocity is the launch speed along it.
	/// gravity holds the downward pull in y (positive) and the sideways pushes in x and z.
	/// </summary>
	public class TrajectoryPredictor3D : MonoBehaviour
	{
		public float velocity;
		public Vector3 gravity = new Vector3(0.0f, 9.81f, 0.0f);

		private Vector3 v3StartPosition;
		private Vector3 v3StartVelocity;
		private Vector3 v3Acceleration;

		/// <summary>
		/// Takes a new start from the current transform, velocity and gravity.
		/// </summary>
		public void ManualUpdate()
		{
			v3StartPosition = transform.position;
			v3StartVelocity = transform.forward * velocity;
			v3Acceleration = new Vector3(gravity.x, -gravity.y, gravity.z);
		}

		/// <summary>
		/// Finds the first moment at or after the launch when the path reaches the plane z = planeZ.
		/// Returns false, with a zero point and time, when the path never gets there.
		/// </summary>
		public bool FindPointAtZ(float planeZ, out Vector3 point, out float time)
		{
			point = Vector3.zero;
			time = 0.0f;

			// 0.5 * a * t^2 + v * t + (z0 - planeZ) = 0
			float a = 0.5f * v3Acceleration.z;
			float b = v3StartVelocity.z;
			float c = v3StartPosition.z - planeZ;
			float t = -1.0f;

			if (Mathf.Abs(a) < 0.000001f)
			{
				if (Mathf.Abs(b) < 0.000001f)
				{
					return false;
				}
				t = -c / b;
			}
			else
			{
				float discriminant = b * b - 4.0f * a * c;
				if (discriminant < 0.0f)
				{
					return false;
				}
				float root = Mathf.Sqrt(discriminant);
				float t1 = (-b - root) / (2.0f * a);
				float t2 = (-b + root) / (2.0f * a);
				float first = Mathf.Min(t1, t2);
				float second = Mathf.Max(t1, t2);
				t = first >= 0.0f ? first : second;
			}

			if (t < 0.0f)
			{
				return false;
			}

			time = t;
			point = v3StartPosition + v3StartVelocity * t + 0.5f * v3Acceleration * t * t;
			return true;
		}
	}
}
