/*
 * Helpers that write to the ordinary Unity log and add a second line holding a small command,
 * which names a filter or a watch entry. A console tool that reads these markers can route or
 * track the message, and any other console just shows both lines as plain log text.
 */
using UnityEngine;

public static class ConsoleProDebug
{
    public static void Clear()
    {
        // Leave this function empty, this version of the Debug module just does nothing.
    }

    /// <summary>
    /// Sends a log message that will be displayed in the UnityConsolePro v4 which will go into a specific filter panel
    /// </summary>
    /// <param name="inLog">The log message.</param>
    /// <param name="inFilterName">The name of the filter to direct this message to</param>
    public static void LogToFilter (string inLog, string inFilterName)
    {
        // The command sits on its own line after the message, so the message itself stays
        // unchanged.
        Debug.Log (inLog + "\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
    }

    /// <summary>
    /// Sends a name/value pair that will be displayed in the UnityConsole Watch Panel in real-time.
    /// </summary>
    /// <param name="inName">The name or label of the value to watch.</param>
    /// <param name="inValue">The value to be watched.</param>
    public static void Watch(string inName, string inValue)
    {
        // The value is printed in the message and keyed by inName in the command.
        Debug.Log (inName + " : " + inValue + "\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}");
    }
}
