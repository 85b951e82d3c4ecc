/*
 * Awake fills one jewel shop entry from inspector values: the count with a plus sign, a zero price
 * shown as Free, that price copied to the optional pre-discount label, and the bonus label hidden
 * when morePercent is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemJewelShop : MonoBehaviour
{
public Text textJewelCount;
public Text textJewelPrice;
public Text textJewelMore;
public int jewelCount;
public float jewelPrice;
public int morePercent;
public Text textPrevDiscountPrice;
private void Awake()
{
textJewelCount.text = "+" + jewelCount;
textJewelPrice.text = ((jewelPrice != 0f) ? ("US$ " + jewelPrice) : "Free");
if (textPrevDiscountPrice)
{
textPrevDiscountPrice.text = textJewelPrice.text;
}
if (textJewelMore)
{
if (morePercent == 0)
{
textJewelMore.gameObject.SetActive(false);
}
else
{
textJewelMore.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_JEWEL_SHOP_MORE_JEWEL"), morePercent);
}
}
}
}
