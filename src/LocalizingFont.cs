/*
 * Applies the localized font to the Text on the same object at Start. Refresh can be called again
 * to reapply it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizingFont : MonoBehaviour
{
    // Use this for initialization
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
        }
    }
}
