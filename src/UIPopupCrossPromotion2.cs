/*
 * Maps each promoted game name to its download link. A button passes a name, and the popup closes
 * with a click sound before opening the matching link.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCrossPromotion2 : Popup
{
    Dictionary<string, string> dicUrl = new Dictionary<string, string>()
    {
        { "MatchHero", "https://go.onelink.me/app/promo-link-1"},
        { "GrowTower", "https://go.onelink.me/app/promo-link-2"},
        { "CandyBlast", "https://go.onelink.me/app/promo-link-3"},
        { "GumFly", "https://go.onelink.me/app/promo-link-4"},
        { "LoveEmoji", "https://go.onelink.me/app/promo-link-5" },
        { "Rich", "https://go.onelink.me/app/promo-link-6"},
    };

    private void Start()
    {
    }

    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);
        base.OnEventClose();
    }

    public void OnPressCrossPromotion(string name)
    {
        OnEventClose();

        // The name must be one of the keys above; any other string throws KeyNotFoundException
        // after the popup has already closed.
        Application.OpenURL(dicUrl[name]);
    }
}
