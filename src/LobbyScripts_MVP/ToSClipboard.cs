/*
 * Reads and writes the system clipboard text through GUIUtility.systemCopyBuffer.
 */
using UnityEngine;

public class ToSClipboard
{
    public static string Clipboard
    {
        set { GUIUtility.systemCopyBuffer = value; }
        get { return GUIUtility.systemCopyBuffer; }
    }
}
