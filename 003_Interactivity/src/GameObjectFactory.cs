/*
 * Clones a source object the requested number of times at the world origin with no rotation and
 * returns the clones in an array.
 */
using UnityEngine;

public class GameObjectFactory {
	public static GameObject[] Duplicate(GameObject source, int numOfDuplicates)
	{
		GameObject[] list = new GameObject[numOfDuplicates];
		for (int i = 0; i < numOfDuplicates; i++)
		{
			list[i] = GameObject.Instantiate(source,Vector3.zero,Quaternion.identity) as GameObject;
		}
		return list;
	}
}
