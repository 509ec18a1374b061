using System.Collections;

/// <summary>
/// Sandbox check of the analytics path: sends one test event with the default event data.
/// </summary>
public static class TestZendaTro
{
	public static IEnumerator Run()
	{
		dalnevex.soccer.Analytics.SendEventWithDefaults("Sandbox/TestZendaTro");
		yield break;
	}
}
