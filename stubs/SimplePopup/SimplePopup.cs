// Stand-in for the SimplePopup library (a message box with buttons). Not the real library: a small
// plain replacement with the members the game calls. The popup is a root object named
// "SimplePopup" holding a "Message" Text and one Button per label; pressing a button closes the
// popup and then runs that button's callback.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimplePopup
{
    public class SimplePopupManager : MonoBehaviour
    {
        static SimplePopupManager instance;

        // The popup being put together: created inactive, shown by ShowPopup.
        GameObject draft;

        public static SimplePopupManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = EngineHost.Hidden<SimplePopupManager>("SimplePopupManager");
                }
                return instance;
            }
        }

        public void CreatePopup(string message)
        {
            if (draft != null) Destroy(draft);
            draft = new GameObject("SimplePopup");
            draft.SetActive(false);
            var body = new GameObject("Message", typeof(Text));
            body.transform.SetParent(draft.transform, false);
            body.GetComponent<Text>().text = message;
        }

        public void AddButton(string label, Action callback)
        {
            GameObject popup = draft;
            if (popup == null)
            {
                Debug.LogWarning("SimplePopup: AddButton called before CreatePopup.");
                return;
            }
            var buttonObject = new GameObject(label, typeof(Button));
            buttonObject.transform.SetParent(popup.transform, false);
            var caption = new GameObject("Text", typeof(Text));
            caption.transform.SetParent(buttonObject.transform, false);
            caption.GetComponent<Text>().text = label;
            buttonObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Hidden at once so no second press gets through before the destroy at frame end.
                popup.SetActive(false);
                Destroy(popup);
                if (callback != null) callback();
            });
        }

        public void ShowPopup()
        {
            if (draft == null)
            {
                Debug.LogWarning("SimplePopup: ShowPopup called before CreatePopup.");
                return;
            }
            draft.SetActive(true);
            draft = null;
        }
    }
}
