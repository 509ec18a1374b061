/*
 * Unlock controller backed by an in-memory dictionary, which shows ids in angle brackets as their
 * descriptions.
 */
using dortelor.tech;

public class TestUnlockController : IUnlockController {
	private hhDictionary<string, bool> unlocked = new hhDictionary<string, bool>();

	public bool IsUnlocked(string id) { return unlocked.get(id, false); }

	/// <summary>
	/// Returns true only on the first unlock of an id; repeat calls return false.
	/// </summary>
	public bool AttemptUnlock(string id) {
		bool isAlreadyUnlocked = unlocked.ContainsKey(id);
		
		if (!isAlreadyUnlocked) { unlocked[id] = true; }

		return !isAlreadyUnlocked;
	}

	public string GetDescription(string id) { return "<"+id+">"; }
	public void DebugUnlock(string id) {}
}
