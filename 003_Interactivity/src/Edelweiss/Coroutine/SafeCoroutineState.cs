/*
 * Lists the lifecycle states a safe coroutine can report, from creation to finishing, stopping or
 * throwing.
 */
namespace Edelweiss.Coroutine
{
  public enum SafeCoroutineState
  {
    Created,
    Running,
    Paused,
    Finished,
    Stopped,
    ThrewException
  }
}
