// Stand-in for Cross Platform Native Plugins by Voxel Busters (VoxelBusters.NativePlugins), its
// rate-my-app dialog only. Not the real plugin: no dialog is shown; its texts are written to the log.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class RateMyAppSettings
    {
    }

    public class UtilitySettings
    {
        readonly RateMyAppSettings rateMyApp = new RateMyAppSettings();
        public RateMyAppSettings RateMyApp { get { return rateMyApp; } }
    }

    public static class NPSettings
    {
        static UtilitySettings utility = new UtilitySettings();
        public static UtilitySettings Utility { get { return utility; } }
    }

    public class RateMyApp
    {
        readonly RateMyAppSettings settings;

        internal RateMyApp(RateMyAppSettings settings) { this.settings = settings; }

        public void ShowDialog(string title, string message, string rateButtonText, string dontAskButtonText)
        {
            Debug.Log("Rate dialog \"" + title + "\": \"" + message + "\" [" + rateButtonText + "] [" + dontAskButtonText + "]");
        }
    }
}

namespace VoxelBusters.NativePlugins.Internal
{
    public interface IUtilityPlatform
    {
        RateMyApp CreateRateMyApp(RateMyAppSettings settings);
    }

    public class UtilityAndroid : IUtilityPlatform
    {
        public RateMyApp CreateRateMyApp(RateMyAppSettings settings) { return new RateMyApp(settings); }
    }
}
