/// <summary>
/// Declares unlock checks, unlock attempts and descriptions by id, plus a debug unlock.
/// </summary>
public interface IUnlockController
{
  bool IsUnlocked(string id);
  bool AttemptUnlock(string id);
  string GetDescription(string id);

  // Debug
  void DebugUnlock(string id);
}
