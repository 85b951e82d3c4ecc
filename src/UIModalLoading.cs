/*
 * Full-screen overlay: FadeIn shows it and fades the background from clear black to 0.6 alpha in
 * 0.2 s; FadeOut fades back to clear, then hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A loading overlay over the whole screen, faded in and out.
/// </summary>
public class UIModalLoading : MonoBehaviour
{
    public Image imgBackground;

    private Tweener tweener;

    public void FadeIn()
    {
        // Killing the running fade keeps an earlier FadeOut from hiding the overlay when it
        // completes.
        if (tweener != null)
        {
            tweener.Kill();
        }

        gameObject.SetActive(true);
        imgBackground.color = new Color(0f, 0f, 0f, 0f);
        tweener = imgBackground.DOFade(0.6f, 0.2f);
    }

    public void FadeOut()
    {
        if (tweener != null)
        {
            tweener.Kill();
        }

        tweener = imgBackground.DOFade(0f, 0.2f).OnComplete(() => gameObject.SetActive(false));
    }
}
