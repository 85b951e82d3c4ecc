/*
 * On Start, scales ObjMainPanel in from startScale over tweenTime with an OutBack ease, skipping
 * it if no panel is set.
 */
using UnityEngine;
using DG.Tweening;

public class PopupOpenTweener : MonoBehaviour {

    public GameObject ObjMainPanel;
    public float startScale = 0.4f;
    public float tweenTime = 0.4f;

    void Start () {
        if(ObjMainPanel != null)
        {
            ObjMainPanel.transform.DOScale(startScale, tweenTime).From().SetEase(Ease.OutBack);
        }
    }
}
