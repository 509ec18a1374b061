using UnityEngine;
using dalnevex.soccer;
using System;
using System.Collections.Generic;

using ZendaTro;

namespace Interactivity
{
	/// <summary>
	/// Static access to the interactivity, welcome flow and texture tuning, plus math and input
	/// helpers used by interactive moments.
	/// </summary>
	public class Util : MonoBehaviour
	{
		static InteractivityTunables sTuning = null;
		static WelcomeFlow sWelcomeTuning = null;
		static TextureDBData sTextureDB = null;

		#region Unity-ish functions
		void Awake() {
			sTuning = null;
			sWelcomeTuning = null;
			RefreshTuning();
		}
		// Must be called whenever tuning is refreshed
		public static void RefreshTuning()
		{
			// Make sure each time we refresh tuning, if the game state manager is live, we pull new data from it.
			sTuning = null;
			sWelcomeTuning = null;

			// When the game state manager is not initialized, Tuning and WelcomeTuning stay null
			// and TextureDBDataTuning keeps its previous value.
			if (GameStateManager.Initialized)
			{
				// This is the normal expected path, since GameStateManager does not get destroyed moving between game mode and interactive editor
				// the current tuning was loaded, and it's still current for interactivity.
				sTuning = GameStateManager.Instance.tuning.interactivitytunables.Tunables;
				sWelcomeTuning = GameStateManager.Instance.tuning.welcomeflow;
				sTextureDB = GameStateManager.Instance.tuning.texturedb;
			}else{

				Debug.Assert(GameStateManager.Initialized, "Trying to run interactive moment, not in the editor when GameStateManager is not Initialized.");
			}
		}
		#endregion

		#region Properties
		public static InteractivityTunables Tuning 
		{
			get 
			{ 
				return sTuning;
			}
		}

		public static WelcomeFlow WelcomeTuning 
		{
			get 
			{ 
				return sWelcomeTuning;
			}
		}

		public static TextureDBData TextureDBDataTuning
		{
			get
			{
				return sTextureDB;
			}
		}
		#endregion

		#region Public functions
		/* Convert a 	Key-Value tunable (float[]) into a UnityEngine.Vector3 */
		public static Vector3 Vector3Tunable(float[] tunable)
		{
			// The array must hold at least three values; only the first three are read.
			Vector3 retVal = new Vector3(tunable[0], tunable[1], tunable[2]);
			return retVal;
		}

		/* Convert a Key-Value tunable (List<float>) into a UnityEngine.Vector3 */
		public static Vector3 Vector3Tunable(List<float> tunable)
		{
			Vector3 retVal = new Vector3(tunable[0], tunable[1], tunable[2]);
			return retVal;
		}
		
		/// <summary>
		/// Projects a point seen by cam1 onto the plane through refPoint that faces cam2, so it
		/// appears at the same screen spot in cam2.
		/// </summary>
		public static Vector3 TranslateCamera1WorldPosToCamera2WorldPos(Camera cam1, Vector3 worldPos, Camera cam2, Vector3 refPoint)
		{
			Vector3 screenPos = cam1.WorldToScreenPoint(worldPos);
			Ray ray = cam2.ScreenPointToRay(screenPos);
			
			Vector3 plane = cam2.transform.forward.normalized;
			
			Vector3 pointToOrigin = refPoint - ray.origin;
			
			float dotRayToPlane = Vector3.Dot(ray.direction.normalized, plane);
			float dotPointToPlane = Vector3.Dot(pointToOrigin, plane);
			// The ray runs parallel to the plane when dotRayToPlane is zero, which gives an
			// infinite or NaN distance.
			float distance = dotPointToPlane/dotRayToPlane;
			
			Vector3 result = ray.origin + ray.direction*distance;
			return result;
		}

		/* Find the renderer for the gameobject and convert the 3D position of
		 *  the renderer (bounding box) into a 2D Rect, displayed on screen, using
		 *  the camera as a reference
		 * 
		 * The width and height of this rect can be used to change the size of 
		 *  a sprite or UI accordingly.
		 */
		public static Rect ObjectRenderBoundsAsScreenRect(GameObject go, Camera cam)
		{
			// Throws if the object has no renderer.
			Rect returnRect = ObjectBoundsAsScreenRect(go.renderer.bounds, cam);
			
			return returnRect;
		}
		
		// For setting the position on screen of something where we know the type of bounds
		// (Ex: for an aiming marker, we can get Collider.bounds and convert that into
		// screen bounds (Rect)
		public static Rect ObjectBoundsAsScreenRect(Bounds bounds, Camera cam)
		{
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;
			
			//Generate-the-Bounding-Box-corners-in-world-space
			Vector2[] boundingBox = new Vector2[] {
				cam.WorldToScreenPoint(new Vector3(center.x-extents.x, center.y-extents.y, center.z-extents.z)), //Get the position in the world space
				cam.WorldToScreenPoint(new Vector3(center.x+extents.x, center.y-extents.y, center.z-extents.z)), //and convert it to screen position
				cam.WorldToScreenPoint(new Vector3(center.x-extents.x, center.y-extents.y, center.z+extents.z)),
				cam.WorldToScreenPoint(new Vector3(center.x+extents.x, center.y-extents.y, center.z+extents.z)),
				cam.WorldToScreenPoint(new Vector3(center.x-extents.x, center.y+extents.y, center.z-extents.z)),
				cam.WorldToScreenPoint(new Vector3(center.x+extents.x, center.y+extents.y, center.z-extents.z)),
				cam.WorldToScreenPoint(new Vector3(center.x-extents.x, center.y+extents.y, center.z+extents.z)),
				cam.WorldToScreenPoint(new Vector3(center.x+extents.x, center.y+extents.y, center.z+extents.z))
			};
			
			Vector2 vMin = boundingBox[0];
			Vector2 vMax = boundingBox[0];
			// All eight corners are projected because any of them can be the screen extreme under
			// perspective.
			foreach (Vector2 v in boundingBox) {
				vMin = Vector2.Min(vMin, v);
				vMax = Vector2.Max(vMax, v);
			}
			
			Rect bb = new Rect(vMin.x, vMin.y, vMax.x - vMin.x, vMax.y - vMin.y);
			return bb;
		}

		/* Bound a position to what is within the maximums of the playing field
		 *  I'm allowing y to go outside of this so anything could hit the net
		 */
		public static void EnforcePositionInPlay(ref Vector3 pos)
		{
			// Tuning must be loaded before this is called; the limits are symmetric around the
			// origin and y is left unclamped.
			pos.x = Mathf.Clamp(pos.x,-Tuning.FieldMaxX,Tuning.FieldMaxX);
            pos.z = Mathf.Clamp(pos.z,-Tuning.FieldMaxZ,Tuning.FieldMaxZ);
		}

		/* Give a parent, walk their children recursively to find one with a matching name. Return null when not found.
		 */
		public static Transform FindChildRecursive(Transform parent, string childName)
		{
			if (parent.name == childName) {
				return (parent);
			}
			
			if (parent.childCount > 0)
			{
				// Direct children are checked first, so a direct child wins over a deeper match of
				// the same name.
				Transform child = parent.FindChild(childName);
				if(child != null)
				{
					return (child);
				}
				for(int i=0; i < parent.childCount; i++)
				{
					Transform theChild = parent.GetChild(i);
					child = FindChildRecursive(theChild, childName);

					if (child != null) {
						return (child);
					}
				}
			}
			return (null);
		}

		/* Remap a value from the range [fromLow,fromHigh] to the range [toLow,toHigh] */
		public static float RemapToRange(float fromValue, float fromLow, float fromHigh, float toLow, float toHigh)
		{
			// Not clamped, so values outside the source range extrapolate; equal fromLow and
			// fromHigh divides by zero. Example: 5 in 0..10 to 100..200 gives 150.
			return ((toLow + (fromValue-fromLow) * (toHigh-toLow) / (fromHigh - fromLow)));
		}
		
		/* Round a float value off to a specific number of digits */
		public static float Round(float value, int digits)
		{
			// Example: 3.14159 with 2 digits gives 314.159, which rounds to 314, giving 3.14.
			// Negative digits round to tens, hundreds and so on.
			float mult = Mathf.Pow(10.0f, digits);
			return Mathf.Round(value*mult)/mult;
		}

		/* Returns the specified min and max bounds random int */
		public static int RangedInt(int min_inclusive, int max_inclusive)
		{
			// Adds one because the int overload of Random.Range excludes its maximum.
			return (UnityEngine.Random.Range(min_inclusive,max_inclusive+1));
		}
		
		/* Returns true or false */
		public static bool RandBool()
		{
			return (UnityEngine.Random.value > 0.5f);
		}
		
		/* Gets plus or minus 1 */
		public static float RandSign()
		{
			return (RandBool() ? 1 : -1);
		}
		
		
		/* GetDistOfPointToLine()
		 *  This function returns a distance of some 2D point (typically screen coordinates)
		 *  to the nearest point on a line. Useful for things like checking if a player has
		 *  input close to the swing line to trigger a swing animation
		 */
		public static float GetDistOfPointToLine(Vector2 point, Vector2 lineStart, Vector2 lineEnd)
		{
			Vector2 direction = lineEnd - lineStart;
			Vector2 point_to_lineStart = point - lineStart;
			
			float dot = Vector2.Dot(point_to_lineStart, direction);
			float len_sq = Vector2.Dot(direction, direction);
			// param is not clamped to 0..1, so this measures the distance to the infinite line,
			// not the segment; a zero-length line divides by zero.
			float param = dot/len_sq;
			
			Vector2 closest_point;
			
			closest_point = lineStart +param*direction;
		
			return (point - closest_point).magnitude;
		}
		
		/// <summary>
		/// Returns a launch angle in radians that hits (x, y) at the given speed under
		/// Physics.gravity, or PI when no angle reaches it.
		/// </summary>
		public static float GetLaunchAngle(float speed, float x, float y, bool whichSolution)
		{
			float retVal = Mathf.PI;
			
		   	int sign = whichSolution ? 1 : -1; // -1 starts out lower then it goes higher        
		   	float gravity = -Physics.gravity.y;
		   	float v2 = speed * speed;
		   	// A negative discriminant means the speed is too low to reach the target at any angle.
		   	float disc = (v2 * v2) - gravity * (gravity * x * x + 2f * y * v2);
		 
			if (disc < 0)
		   	{
				Debug.Assert (false, "GetLaunchAngle: No Solution. Speed: " + speed + " x: " + x + " y: " + y + " solution: " + whichSolution);
				return (retVal); // Can't launch the object at a high enough velocity!        
			}
		   	
		   	// Divides by gravity times x, so x must be nonzero.
		   	retVal = Mathf.Atan ((v2 + sign * Mathf.Sqrt (disc)) / (gravity * x));
			
			return (retVal);
		}
		
		
		/* GetLowestLaunchAngle returns the ball trajectory angle such that it 
		 *  travels the proper distance to hit a target where the arc is
		 *  lowest. In the case of "lowest" launch angle, y is 0 so it might
		 *  be better off to only take one of the values.
		 */
		public static float GetLowestLaunchAngle(float speed, float x, float y)
		{
			// Both solutions equal PI when there is no solution, so the minimum is PI as well.
			float val1 = GetLaunchAngle(speed, x, y, false);
			float val2 = GetLaunchAngle(speed, x, y, true);
			
			float retVal = Mathf.Min(val1, val2);
			
			return (retVal);
		}

		/* GetHighestLaunchAngle returns the ball trajectory angle such that it 
		 *  travels the proper distance to hit a target where the arc is
		 *  highest.
		 */
		public static float GetHighestLaunchAngle(float speed, float x, float y)
		{
			float val1 = GetLaunchAngle(speed, x, y, false);
			float val2 = GetLaunchAngle(speed, x, y, true);
			
			float retVal = Mathf.Max(val1, val2);
			
			return (retVal);
		}
		
		/* GetInputPosition() returns the position of the first touch.
		 */
		public static Vector3 GetInputPosition()
		{
			// Throws when there is no touch; check CanGetInputPosition first.
			Vector3 vInput = Input.GetTouch(0).position;
			return (vInput);
		}
		// check if player is still providing input
		public static bool CanGetInputPosition() {
			return (Input.touchCount > 0);
		}
		
		public static int TranslateDifficultyLevelToArrayIndex(DifficultyLevel diffLevel)
		{
			// Shifts the enum so NEGATIVE_TWO maps to index 0.
			return (int) diffLevel - (int) DifficultyLevel.VERY_EASY;
		}
		
		/// <summary>
		/// Moves one step further from zero in the same direction and clamps to NEGATIVE_TWO..TWO;
		/// zero stays zero.
		/// </summary>
		public static DifficultyLevel GetNextDifficultyLevel(DifficultyLevel currDiffLevel)
		{
			DifficultyLevel retDifficulty = (DifficultyLevel) 0;
			if((int)currDiffLevel < 0) {
				retDifficulty = (DifficultyLevel) ((int) currDiffLevel - 1);
			}
			else if ((int)currDiffLevel > 0)
			{
				retDifficulty = (DifficultyLevel) ((int) currDiffLevel + 1);
			}
			retDifficulty = (DifficultyLevel) Mathf.Clamp((int) retDifficulty, (int) DifficultyLevel.VERY_EASY, (int) DifficultyLevel.VERY_HARD);
			return retDifficulty;
		}
		
		public static Ray ObjectBoundsToCameraRay(Bounds objBounds, Camera camInstance)
		{
			if(camInstance != null) {
				
				Vector3 objScreenPos;
				objScreenPos = camInstance.WorldToScreenPoint(objBounds.center);
				
				return camInstance.ScreenPointToRay(objScreenPos);
			}
			
			// Without a camera this returns a default ray, not a failure.
			return (new Ray());
			
		}
		
		public static bool RayFallsInObjectBounds(Ray rayToCheck, Bounds boundsToCompare)
		{
			Vector3 newBoundsCenter = boundsToCompare.center;
			// Uses the extents as the size, so the tested box is half as large on each axis as the
			// original.
			Bounds newBounds = new Bounds(newBoundsCenter, boundsToCompare.extents);
			bool rayFall = newBounds.IntersectRay(rayToCheck);
			
			return rayFall;
		}
	#endregion
	}
}
