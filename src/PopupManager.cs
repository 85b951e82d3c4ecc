using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens popups from Resources/Popup/&lt;PopupType&gt; under this object, which survives scene loads,
/// and keeps them as a stack; the last one opened is the current popup.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    private List<Popup> listPopup = new List<Popup>();

    public Popup CurrentPopup
    {
        get
        {
            listPopup.RemoveAll(popup => popup == null);
            return listPopup.Count > 0 ? listPopup[listPopup.Count - 1] : null;
        }
    }

    public PopupType CurrentPopupType
    {
        get
        {
            Popup popup = CurrentPopup;
            return popup ? popup.popupType : PopupType.None;
        }
    }

    public Popup Open(PopupType type, Action ok = null, Action cancel = null, Action close = null)
    {
        GameObject prefab = Resources.Load<GameObject>("Popup/" + type);
        if (prefab == null)
        {
            Debug.LogError("Popup not found : " + type);
            return null;
        }

        Popup popup = Instantiate(prefab, transform).GetComponent<Popup>();
        popup.SetEvents(type, ok, cancel, close);
        listPopup.Add(popup);
        return popup;
    }

    public void Remove(Popup popup)
    {
        listPopup.Remove(popup);
    }
}
