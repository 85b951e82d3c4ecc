using UnityEngine;

/// <summary>
/// Reports whether the device can reach the internet.
/// </summary>
public class IRVManager : MonoSingleton<IRVManager>
{
    public NetworkReachability CurrentNetStatus
    {
        get { return Application.internetReachability; }
    }
}
