using UnityEngine;

public enum StoreMarket
{
    GooglePlay,
    AppStore
}

/// <summary>
/// App-wide settings; ConfigData is read from Resources by LoadConfigData at the first scene.
/// </summary>
public class GlobalSetting
{
    public static readonly int FPS = 60;
    public static StoreMarket storeMarket = StoreMarket.GooglePlay;
    public static ConfigData ConfigData;

    public static void LoadConfigData()
    {
        ConfigData = Resources.Load<ConfigData>("ConfigData");
    }
}
