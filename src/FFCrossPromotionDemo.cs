/*
 * Starts the cross-promotion data request once when its scene starts.
 */
using UnityEngine;

public class FFCrossPromotionDemo : MonoBehaviour
{
    void Start()
    {
        FFCrossPromotion.Inst.LoadData ();
    }
    void Update()
    {
    }
}
