/*
 * Plain data record holding a string identifier together with its text and a font name.
 */
using UnityEngine;
using UnityEngine.Networking;

public class LocalizationEntry
{
    public string Id;
    public string Text;
    public string Font;
}
