// Stand-in for the SocialConnector plug-in (the device's share sheet): it keeps the last share and logs it.
using UnityEngine;

public static class SocialConnector
{
    public static string lastText, lastUrl, lastImagePath;

    public static void Share(string text, string url = null, string imagePath = null)
    {
        lastText = text; lastUrl = url; lastImagePath = imagePath;
        Debug.Log("[Share] " + text + " " + url + " " + imagePath);
    }
}
