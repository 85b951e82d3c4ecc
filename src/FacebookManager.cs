/*
 * Starts the Facebook SDK when this singleton wakes and reports app activation to it on launch and
 * on each resume. Whenever the SDK is not ready yet, it initializes first and activates
 * afterwards.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoSingleton<FacebookManager>
{
    public FacebookManager() { }

    public override void Awake()
    {
        base.Awake();

        // Only the first wake initializes the SDK, and InitCallback then activates it; later wakes
        // activate right away.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        FB.ActivateApp();

        if (FB.IsInitialized)
        {
            // Logs the first launch-funnel step only after a successful init.
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._01AppLaunched, -1, "N/A", -1);
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // app resume
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    private void OnHideUnity(bool isGameShown)
    {

    }
}
