/*
 * Drives one row of the song list. SetData must run first: it rebuilds the tier icons, chooses
 * which lock, price and badge widgets show, and sets the like toggle without sound. Unlocking by
 * ad or jewels saves the count, sends events, marks the song unlocked and plays a flip-out
 * animation; afterwards the music pack offer in InAppPackageData may open a popup that starts the
 * song when closed, otherwise the song starts at once. Play stops the first-run pulse tween and
 * hands the song file to SongParser.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemListMusic : MonoBehaviour
{
public Text textIndex;
public Text musicTitle;
public Text musicComposer;
[HideInInspector]
public TextAsset musicData;
public GameObject StarBadge;
public GameObject CrownBadge;
public GameObject LockBadge;
public GameObject LockStepOpenBadge;
public GameObject NewBadge;
public GameObject HotBadge;
public GameObject BtnPlay;
public GameObject BtnUnlockJewel;
public GameObject BtnUnlockAd;
public Text textPrice;
public Text textStepOpenDesc;
public Transform iconTier;
public GameObject prefabActiveStar;
public GameObject prefabInactiveStar;
public GameObject prefabActiveCrown;
public GameObject prefabinactiveCrown;
public GridLayoutGroup gridLayout;
public Toggle ToggleLike;
public GameObject prefabTouchThis;
private Music music;
private UILobby.TabMenu listByTabMenu;
private Tweener btnPlayTweener;
private GameObject objTouchThis;
private int index;
private bool toggleMuteSound = true;
public int Index
{
get
{
return index;
}
}
public void SetData(int index, UILobby.TabMenu tabMenu)
{
this.index = index;
listByTabMenu = tabMenu;
// Old tier icons are destroyed first so a second SetData call does not stack icons; Destroy takes
// effect at the end of the frame.
foreach (LayoutElement layoutElement in iconTier.GetComponentsInChildren<LayoutElement>())
{
Object.Destroy(layoutElement.gameObject);
}
music = MonoSingleton<SongData>.Inst.dicMusic[index];
musicData = music.musicFile;
textIndex.text = index.ToString();
MonoSingleton<LocalizingStringManager>.Inst.SetFont(musicTitle);
MonoSingleton<LocalizingStringManager>.Inst.SetFont(musicComposer);
musicTitle.text = music.musicTitle;
musicComposer.text = music.musicComposer;
// Tiers 0–2 show stars and 3–5 crowns; each draws three icons with those up to Tier % 3 active,
// e.g. Tier 4 gives 4 % 3 = 1, so two active crowns. Tier 6 or higher draws no icons.
if (music.Tier < 3)
{
StarBadge.SetActive(true);
CrownBadge.SetActive(false);
gridLayout.cellSize = new Vector2(32f, 30f);
for (int j = 0; j < 3; j++)
{
if (j <= music.Tier)
{
SetTierIcon(prefabActiveStar);
}
else
{
SetTierIcon(prefabInactiveStar);
}
}
}
else if (music.Tier < 6)
{
StarBadge.SetActive(false);
CrownBadge.SetActive(true);
gridLayout.cellSize = new Vector2(40f, 32f);
for (int k = 0; k < 3; k++)
{
if (k <= music.Tier % 3)
{
SetTierIcon(prefabActiveCrown);
}
else
{
SetTierIcon(prefabinactiveCrown);
}
}
}
// Step-open songs unlock by the previous song's tier rather than a price: the badge stays while
// that tier is below stepOpen - 1, e.g. stepOpen 5 needs the previous song at Tier 4. A stepOpen
// above 3 is described as stepOpen - 3 crowns.
if (music.index > 1 && music.stepOpen > 0)
{
LockBadge.SetActive(false);
LockStepOpenBadge.SetActive(MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].Tier < music.stepOpen - 1);
if (music.stepOpen > 3)
{
textStepOpenDesc.text = string.Format("'{0}' {1}", MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].musicTitle, string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("MUSIC_UNLOCK_STEP_OPEN_BY_CROWN"), music.stepOpen - 3));
}
else
{
textStepOpenDesc.text = string.Format("'{0}' {1}", MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].musicTitle, string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("MUSIC_UNLOCK_STEP_OPEN_BY_STAR"), music.stepOpen));
}
}
else
{
LockBadge.SetActive(music.IsLocked);
BtnUnlockJewel.SetActive(music.IsLocked && music.price != 0);
BtnUnlockAd.SetActive(music.IsLocked && music.price == 0);
textPrice.text = music.price.ToString();
}
NewBadge.SetActive(false);
HotBadge.SetActive(false);
if (music.Tag == 1)
{
NewBadge.SetActive(true);
}
else if (music.Tag == 2)
{
HotBadge.SetActive(true);
}
// toggleMuteSound is true while isOn is set, so OnPressToggleLike, if it fires from this change,
// skips the click sound and the save.
toggleMuteSound = true;
ToggleLike.isOn = music.IsLike;
toggleMuteSound = false;
// With no plays yet, row 1 gets an endless pulse tween and a hint object; the button's Animator is
// turned off while the tween scales it.
if (MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount == 0 && index == 1 && objTouchThis == null)
{
btnPlayTweener = BtnPlay.transform.DOScale(1.1f, 1f).SetLoops(-1);
BtnPlay.GetComponent<Animator>().enabled = false;
objTouchThis = Object.Instantiate(prefabTouchThis);
objTouchThis.transform.SetParent(base.transform, false);
objTouchThis.transform.localPosition = new Vector2(152f, -1.2f);
}
else if (index == 1 && objTouchThis != null)
{
Object.Destroy(objTouchThis);
}
}
private void SetTierIcon(GameObject prefab)
{
Object.Instantiate(prefab, iconTier).SetActive(true);
}
public void OnPressButtonPlay()
{
if (btnPlayTweener != null)
{
btnPlayTweener.Kill();
BtnPlay.transform.localScale = Vector3.one;
btnPlayTweener = null;
}
SoundSFX.Play(SFXIndex.GamePlayInLobby);
BtnPlay.GetComponent<Animator>().enabled = true;
MonoSingleton<SongParser>.Inst.ParseTheSong(musicData, music);
}
public void OnPressToggleLike(bool enabled)
{
music.IsLike = enabled;
if (!toggleMuteSound)
{
SoundSFX.Play(SFXIndex.Click);
MonoSingleton<SongData>.Inst.SaveSongLike();
UIListMusic.likeMusicDirtyChanged = true;
}
// In the Like tab, unliking removes the row outright.
if (listByTabMenu == UILobby.TabMenu.Like && !music.IsLike)
{
Object.Destroy(base.gameObject);
}
}
public void OnPressButtonUnlockAd()
{
SoundSFX.Play(SFXIndex.Click);
// Offline players get a popup instead of an ad; the unlock itself only runs from the reward
// callback.
if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
{
MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
return;
}
MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Song_Unlock, delegate
{
UnlockMusic(true);
});
}
public void OnPressButtonUnlockJewel()
{
SoundSFX.Play(SFXIndex.Click);
if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(music.price, AppEventManager.Category.Unlock_Song))
{
SoundSFX.Play(SFXIndex.UseJewelInLobby);
MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();
UnlockMusic(false);
}
else
{
// Without enough jewels, the reason is stored on AppEventManager's temp box before the shop opens.
AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(true);
}
}
private void UnlockMusic(bool isUnlockForAd)
{
PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount);
MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked(isUnlockForAd ? "AD" : "Jewel", isUnlockForAd ? 0 : music.price, music.musicTitle, music.index, "Lobby");
MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._08FirstTimeUnlockSong, music.index, music.musicTitle, music.index);
MonoSingleton<SongData>.Inst.SetLock(music.index, false);
StartCoroutine(PlayEffectUnlockMusic());
}
private IEnumerator PlayEffectUnlockMusic()
{
float time = 1f;
BtnUnlockAd.transform.DOLocalRotate(new Vector3(0f, 90f, 0f), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);
BtnUnlockJewel.transform.DOLocalRotate(new Vector3(0f, 90f, 0f), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);
LockBadge.transform.DOLocalRotate(new Vector3(0f, 90f, 0f), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);
// The buttons stop taking taps during the one-second quarter turn, so the unlock cannot be started
// again.
BtnUnlockAd.GetComponent<Image>().raycastTarget = false;
BtnUnlockJewel.GetComponent<Image>().raycastTarget = false;
yield return new WaitForSeconds(time);
BtnUnlockAd.SetActive(false);
BtnUnlockJewel.SetActive(false);
LockBadge.SetActive(false);
// If the music pack offer opens its popup, playing waits for that popup's close event.
if (!MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(OnPressButtonPlay))
{
OnPressButtonPlay();
}
}
}
