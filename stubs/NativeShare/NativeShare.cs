// Stand-in for the NativeShare plugin (the Android share sheet). Not the real plugin: nothing is
// shared; what would be shared is written to the log.
using UnityEngine;

public class NativeShare
{
    public static void ShareText(string body, string subject, string chooserText)
    {
        Debug.Log("Share sheet \"" + chooserText + "\": subject \"" + subject + "\" body \"" + body + "\"");
    }
}
