using UnityEngine;

/// <summary>
/// Shows banners from Resources/Banner/&lt;BannerType&gt; under this object, which survives scene loads.
/// </summary>
public class BannerManager : MonoSingleton<BannerManager>
{
    public Banner Open(BannerType type)
    {
        GameObject prefab = Resources.Load<GameObject>("Banner/" + type);
        if (prefab == null)
        {
            Debug.LogError("Banner not found : " + type);
            return null;
        }

        return Instantiate(prefab, transform).GetComponent<Banner>();
    }
}
