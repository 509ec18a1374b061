/*
 * Sample settings for a debug menu: a -100 to 100 test int range, two scene object names, a fruit
 * test enum and a static TestMethod that logs its three arguments.
 */
using UnityEngine;
using dalnevex.soccer;

//DebugMenu DUMMY STUFF
public class DebugMenuConfiguration : UnityEngine.MonoBehaviour
{
	private const int kTestIntMin = -100;
	private const int kTestIntMax = 100;
	
	private const string kSceneLightName = "scene_light";
	private const string kTeapotObjectName = "utah_teapot";
	
	private enum eTestEnumeration
	{
		Apple,
		Orange,
		Banana,
		Pineapple,
		Watermelon,
		Blueberry,
	}
    public DebugMenuConfiguration()
    {
    }

    void Start()
    {
    }

	private void InitializeMenuStructure(GUIDebugMenu debugMenu)
	{
	}

    /// <summary>
    /// For example, TestMethod("a", 1.5f, 3) logs "TestMethod(a, 1.5, 3)".
    /// </summary>
    public static void TestMethod(string arg1, float arg2, int arg3)
    {
        Debug.Log(string.Format("TestMethod({0}, {1}, {2})", arg1, arg2, arg3));
    }
}
