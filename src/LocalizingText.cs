/*
 * Sets the localized font and replaces the Text's content with the translation for StringKey, at
 * Start and on each Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizingText : MonoBehaviour
{
    [SerializeField]
    public string StringKey = string.Empty;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        var v_text = gameObject.GetComponent<Text>();

        if (v_text)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(v_text);

            var v_langText = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue(StringKey);

			// An empty or missing translation keeps the text already in the component.
			if (!string.IsNullOrEmpty(v_langText))
                v_text.text = v_langText;
        }
    }
}
