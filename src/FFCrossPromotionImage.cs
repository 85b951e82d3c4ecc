/*
 * Registers itself as an observer of FFCrossPromotion in Start. When notified, it activates its
 * linked object and shows its Source's texture. Its button opens the promotion link for that
 * Source.
 */
using UnityEngine;
using UnityEngine.UI;

public class FFCrossPromotionImage : MonoBehaviour, IFFCrossPromotionObserver
{
    public FFXPMSource Source;
    [Tooltip("크로스프로모션 활성화(IsEnable) 상태에 따라 켜고 꺼질 메인 게임 오브젝트")]
    public GameObject ActiveOrDeactiveGameObject;
    public RawImage TargetImage;

    void Start()
    {
        if (ActiveOrDeactiveGameObject)
        {
            // If loading has not enabled the promotion yet, the object stays hidden until SetImage
            // turns it on.
            ActiveOrDeactiveGameObject.SetActive (FFCrossPromotion.Inst.IsEnable);
        }

        FFCrossPromotion.Inst.AddObserver (this);
    }

    public void OnPressDownloadButton()
    {
        FFCrossPromotion.Inst.OnPressBanner (Source);
    }

    public void SetImage()
    {
        if (ActiveOrDeactiveGameObject)
        {
            ActiveOrDeactiveGameObject.SetActive (true);
        }

        TargetImage.texture = FFCrossPromotion.Inst.GetTexture (Source);
    }
}
