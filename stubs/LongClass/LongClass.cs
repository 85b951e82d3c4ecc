// Stand-in for LongClass, the publisher's ad and exit plugin (interstitials and the exit prompt).
// Not the real plugin: no ad is shown; requests are written to the log and exit quits the app.
using UnityEngine;

public class LongClass
{
    public static LongClass mInstance = new LongClass();

    public void post_show_inter(int index = -1, long delayMs = 500, int placement = 0)
    {
        Debug.Log("Publisher interstitial requested (index " + index + ", delay " + delayMs + " ms, placement " + placement + ")");
    }

    public void on_app_exit()
    {
        Debug.Log("Publisher exit: quitting");
        Application.Quit();
    }
}
