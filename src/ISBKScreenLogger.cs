/// <summary>
/// Declares two logging calls, each taking a single message string.
/// </summary>
public interface ISBKScreenLogger
{
    void LogToScreen(string message);
    void DebugLog(string message);
}
