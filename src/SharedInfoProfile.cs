using UnityEngine;

/// The settings of one environment (live, test, local): where its server and assets are,
/// and what is logged. ApplicationController is given one at start.
[CreateAssetMenu(fileName = "SharedInfoProfile", menuName = "Profiles/Shared Info Profile")]
public class SharedInfoProfile : ScriptableObject
{
    /// <summary>
    /// Each environment gets its own asset, created from the asset menu and filled in the
    /// inspector.
    /// </summary>
    [Header("Server")]
    public string Environment;
    public string Host;
    public int TCPPort;

    [Header("Network Debugging")]
    [Tooltip("0: nothing, 1: each message's type, 2: each message's bytes too")]
    public int NetworkLogLevel;
    public bool NetworkDebugMessages;

    [Header("Assets")]
    public string AssetURL;
    public bool AssetCacheEnabled;
    public bool AssetDebugEnabled;
    public bool SecureXMLEnabled;

    [Header("Other")]
    public bool ShopDebugEnabled;
    public bool AutoBugReportingEnabled;
}
