/*
 * A popup type with no behaviour beyond what the Popup base provides.
 */
using UnityEngine;


public class UIPopupInterstitialAd : Popup {
}
