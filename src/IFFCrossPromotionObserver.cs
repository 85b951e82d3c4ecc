/// <summary>
/// Told by FFCrossPromotion once its images are ready.
/// </summary>
public interface IFFCrossPromotionObserver
{
    void SetImage();
}
