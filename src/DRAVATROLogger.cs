/*
 * Sends both screen messages and debug messages to Unity's Debug.Log.
 */
using UnityEngine;

public class DRAVATROLogger : DRAVATROSingleManager<DRAVATROLogger>, ISBKScreenLogger
{
    public void LogToScreen(string message)
    {
        Debug.Log(message);
    }

    public void DebugLog(string message)
    {
        Debug.Log(message);
    }
}
