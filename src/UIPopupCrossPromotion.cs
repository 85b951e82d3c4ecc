/*
 * Popup whose one button closes it and then opens the stored promotion link in the browser.
 */
using UnityEngine;

public class UIPopupCrossPromotion : Popup 
{
    string downloadLink = "https://go.onelink.me/app/promo-link-0";
	
	private void Start () 
	{
	}

    public void OnPressCrossPromotion()
    {
        OnEventClose();

        Application.OpenURL(downloadLink);
    }
}
