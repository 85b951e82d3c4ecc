using UnityEngine;

/// <summary>
/// Version strings of the build, read from Resources/ConfigData.
/// </summary>
public class ConfigData : ScriptableObject
{
    public string AppVersion;
    public string AppContentVersion;
}
