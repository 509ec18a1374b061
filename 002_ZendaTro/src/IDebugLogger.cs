/// <summary>
/// A log whose file and contents the debug tools can fetch.
/// </summary>
public interface IDebugLogger
{
    string GetDebugLogFilename();

    string GetDebugLogContents();
}
