/*
 * Fetches cross-promotion settings with a POST request, parses the JSON reply into FFCPData and,
 * when show_on is 1, loads the textures of the enabled sources. Each texture is read from a file
 * under persistentDataPath when the stored version matches table_version, and otherwise downloaded
 * and cached. IsEnable and IsCompleted are the shared state: Update waits until both are true,
 * then hands the textures to every registered observer once. LoadData must be called to start all
 * of this; until it finishes, observers just wait in the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FFCPData
{
    /// <summary>
    /// Only the value 1 enables the promotion; any other value leaves IsEnable false.
    /// </summary>
    public int show_on = 0;
    public FFCPData_DataVersion data_version;
    public string xpm_url;
    public FFCPData_ImageInfo xpm_image_info;
}

[System.Serializable]
public class FFCPData_DataVersion
{
    /// <summary>
    /// Compared with the "FFXPMVer" PlayerPrefs value to decide whether cached image files may be
    /// reused.
    /// </summary>
    public int table_version = 0;
}

[System.Serializable]
public class FFCPData_ImageInfo
{
    public int app_id = 0;
    /// <summary>
    /// Used as a plain prefix of each image file name in downloadImage, so it must carry its own
    /// trailing separator.
    /// </summary>
    public string url;
    public string icon_name;
    public string front_popup_name;
    public string banner_name;
}

public class FFCrossPromotion : MonoSingleton<FFCrossPromotion>
{
    private readonly string APP_KEY = "MCP";

    public bool IsEnable = false;
    /// <summary>
    /// Set once loading has ended, whether it succeeded or not.
    /// </summary>
    public bool IsCompleted = false;

    public FFCPData data = new FFCPData ();

    private Texture2D textureBanner;
    private Texture2D textureIcon;
    private Texture2D texturePopup;
    private List<IFFCrossPromotionObserver> listObserver = new List<IFFCrossPromotionObserver> ();
    /// <summary>
    /// Only sources listed here are loaded; with just Banner listed, the icon and popup textures
    /// stay null.
    /// </summary>
    private List<FFXPMSource> listEnableSource = new List<FFXPMSource>
        {FFXPMSource.Banner};
    

    void Start ()
    {
    }

    void Update()
    {
        // Each waiting observer is called once and then removed, so an observer added after
        // completion is served on the next frame. While IsEnable is false, observers stay in the
        // list and are never called.
        if (IsEnable && IsCompleted)
        {
            
            for (int i = 0; i < listObserver.Count; i++)
            {
                listObserver[i].SetImage();
            }
            
            listObserver.Clear ();
        }
    }

    public void AddObserver (IFFCrossPromotionObserver obj)
    {
        // Ignores duplicates, so an object registered twice gets one SetImage call.
        if (!listObserver.Contains (obj))
        {
            listObserver.Add (obj);
        }
    }

    public void LoadData ()
    {
        var request = new HTTPRequest(new System.Uri("https://xpm.studio.example/ff_xpm/get_xpm_info"), OnRequestFinishedXPMInfo);
        request.MethodType = HTTPMethods.Post;
        request.AddField("app_key", APP_KEY);
        request.AddField("device", "aos");
        request.Send();
    }

    private void OnRequestFinishedXPMInfo(HTTPRequest originalrequest, HTTPResponse response)
    {
        // Any outcome except a parsed reply with show_on == 1 falls through and marks loading
        // complete with nothing enabled.
        if (originalrequest.State == HTTPRequestStates.Finished)
        {
            if (response.IsSuccess)
            {
                data = JsonUtility.FromJson<FFCPData>(response.DataAsText);

                if (data != null)
                {
                    IsEnable = data.show_on == 1;
                    if (IsEnable)
                    {
                        // Returning here leaves IsCompleted false until the coroutine sets it
                        // after the images are ready.
                        StartCoroutine(ImageCachingOrDownload());
                        return;
                    }                    
                }
                
            }
        }

        IsCompleted = true;
    }

    public Texture2D GetTexture (FFXPMSource source)
    {
        // Message shares the popup texture. A source that was not loaded returns null.
        switch (source)
        {
            case FFXPMSource.Icon:
                return textureIcon;
            case FFXPMSource.Banner:
                return textureBanner;
            case FFXPMSource.Popup:
                return texturePopup;
            case FFXPMSource.Message:
                return texturePopup;
            default:
                throw new System.ArgumentOutOfRangeException("source", source, null);
        }
    }

    IEnumerator ImageCachingOrDownload()
    {
        bool needDownloadIcon = true;
        bool needDownloadBanner = true;
        bool needDownloadPopup = true;

        // The default 0 means a table_version of 0 checks the cache even when nothing has been
        // stored yet.
        if (PlayerPrefs.GetInt("FFXPMVer", 0) == data.data_version.table_version)
        {
            if (listEnableSource.Contains(FFXPMSource.Icon) )
            {
                var path = GetCachePath(data.xpm_image_info.icon_name);
                if (path != null && File.Exists(path))
                {
                    needDownloadIcon = false;
                    byte[] bytes = File.ReadAllBytes(path);
                    // The 2x2 size is a placeholder, because LoadImage resizes the texture to the
                    // decoded image.
                    textureIcon = new Texture2D(2, 2);
                    textureIcon.LoadImage(bytes);
                    Debug.Log("[XPM] icon image completed from local file");
                }
            }

            if (listEnableSource.Contains(FFXPMSource.Banner))
            {
                var path = GetCachePath(data.xpm_image_info.banner_name);
                if (path != null && File.Exists(path))
                {
                    needDownloadBanner = false;
                    byte[] bytes = File.ReadAllBytes(path);
                    textureBanner = new Texture2D(2, 2);
                    textureBanner.LoadImage(bytes);
                    Debug.Log("[XPM] banner image completed from local file");
                }
            }

            if (listEnableSource.Contains(FFXPMSource.Popup))
            {
                var path = GetCachePath(data.xpm_image_info.front_popup_name);
                if (path != null && File.Exists(path))
                {
                    needDownloadPopup = false;
                    byte[] bytes = File.ReadAllBytes(path);
                    texturePopup = new Texture2D(2, 2);
                    texturePopup.LoadImage(bytes);
                    Debug.Log("[XPM] popup image completed from local file");
                }
            }
        }

        // The version is stored before any download, so a later run with the same table_version
        // uses whatever cached files exist.
        PlayerPrefs.SetInt("FFXPMVer", data.data_version.table_version);

        if (needDownloadIcon && listEnableSource.Contains(FFXPMSource.Icon))
        {
            // Each yield waits for the nested download, so the images are fetched one after
            // another.
            yield return StartCoroutine(downloadImage(data.xpm_image_info.url,
                data.xpm_image_info.icon_name, FFXPMSource.Icon));
        }
        
        if (needDownloadBanner && listEnableSource.Contains(FFXPMSource.Banner))
        {
            yield return StartCoroutine(downloadImage(data.xpm_image_info.url,
                data.xpm_image_info.banner_name, FFXPMSource.Banner));
        }

        if (needDownloadPopup && listEnableSource.Contains(FFXPMSource.Popup))
        {
            yield return StartCoroutine(downloadImage(data.xpm_image_info.url,
                data.xpm_image_info.front_popup_name, FFXPMSource.Popup));
        }

        IsCompleted = true;
    }

    IEnumerator downloadImage(string url, string fileName, FFXPMSource source)
    {
        // The request URL is the plain concatenation of the base url and the file name.
        WWW www = new WWW(url + fileName);
        yield return www;

        // On an error, no texture is set and nothing is written to the cache.
        if (www.error == null)
        {
            if (source == FFXPMSource.Banner)
            {
                textureBanner = www.texture;
            }
            else if(source == FFXPMSource.Icon)
            {
                textureIcon = www.texture;
            }
            else if (source == FFXPMSource.Popup)
            {
                texturePopup = www.texture;
            }
            
            // save image
            var path = GetCachePath(fileName);
            if (path != null)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // The key is the enum name plus "Name", e.g. "BannerName". Deleting the previous
                // file keeps at most one cached file per source. If that file has the same name,
                // it was already deleted above.
                string prevFileName = PlayerPrefs.GetString(source.ToString() + "Name", string.Empty);
                string prevFilePath = GetCachePath(prevFileName);
                if (prevFilePath != null && File.Exists(prevFilePath))
                {
                    File.Delete(prevFilePath);
                }

                File.WriteAllBytes(path, www.bytes);
                PlayerPrefs.SetString(source.ToString() + "Name", fileName);

                Debug.Log("[XPM] completed download file : " + fileName);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Returns the full path under persistentDataPath, or null for an empty name. It also returns
    /// null for a name that resolves outside that folder: "../x.png" ends up in the parent folder,
    /// fails the prefix test and gives null. The trailing separator in the prefix keeps a sibling
    /// folder such as "&lt;base&gt;Other" from matching.
    /// </summary>
    private static string GetCachePath(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return null;

        string basePath = Application.persistentDataPath;
        string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
        string fullPath = Path.GetFullPath(Path.Combine(baseFull, fileName));
        string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString())
            ? baseFull
            : baseFull + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(prefix, System.StringComparison.Ordinal) ? fullPath : null;
    }

    public void OnPressBanner(FFXPMSource xpmSource)
    {
        string adset = string.Empty;
        switch (xpmSource)
        {
            case FFXPMSource.Icon:
                adset = "icon";
                break;
            case FFXPMSource.Banner:
                adset = "banner";
                break;
            case FFXPMSource.Popup:
                adset = "front_popup";
                break;
            case FFXPMSource.Message:
                adset = "message";
                break;
            default:
                throw new System.ArgumentOutOfRangeException("xpmSource", xpmSource, null);
        }
        
        if(!string.IsNullOrEmpty(data.xpm_url))
        {
            // For Banner this appends "&c=MCP&af_adset=banner", so xpm_url needs an existing query
            // string for the link to be well formed.
            string url = data.xpm_url + string.Format("&c={0}&af_adset={1}", APP_KEY, adset);
            Application.OpenURL(url);
        }
    }
}
