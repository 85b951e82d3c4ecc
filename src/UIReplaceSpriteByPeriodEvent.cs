/*
 * At Start, replaces the Image's sprite with the one matching the current period event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIReplaceSpriteByPeriodEvent : MonoBehaviour
{
    public Sprite[] replaceSprites = new Sprite[1];

    // Use this for initialization
    public void Start()
    {
        var v_image = GetComponent<Image>();

        if (v_image)
        {
            var v_currentPeriodEvent = (int)UIManager.GetCurrentPeriodEvent();

            // The event value is a 1-based index, and 0 or less means no event. A value of 2 picks
            // replaceSprites[1]; values past the array end are ignored, as are empty entries.
            if (v_currentPeriodEvent > 0 && v_currentPeriodEvent - 1 < replaceSprites.Length)
            {
                if (replaceSprites[v_currentPeriodEvent - 1])
                    v_image.sprite = replaceSprites[v_currentPeriodEvent - 1];
            }
        }
    }
}
