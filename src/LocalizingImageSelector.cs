/*
 * At Start, swaps the Image's sprite for a Korean or Japanese version based on the system
 * language, and can then resize the image to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizingImageSelector : MonoBehaviour
{
	public bool setNativeSize;
	public Sprite SpriteKorean;
	public Sprite SpriteJapanese;

	// Use this for initialization
	void Start()
	{
        Image image = GetComponent<Image>();
        if (image)
        {
            // Other languages, or a language without an assigned sprite, keep the sprite set in
            // the editor.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    if (SpriteKorean)
                    {
                        image.sprite = SpriteKorean;
                    }
                    break;

                case SystemLanguage.Japanese:
                    if (SpriteJapanese)
                    {
                        image.sprite = SpriteJapanese;
                    }
                    break;
            }

            // Native size is applied even when the sprite was not swapped.
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }
	}
}
