/*
 * Sells a time-limited event pack. Start parses comma-separated tile and song id lists and shows
 * the price, an inflated original price and the song titles. Update then counts down to the event
 * end every frame. A successful purchase unlocks the tiles and songs, adds jewels, refreshes music
 * lists and reports the sale. The popup then closes, either after a 1.24 s effect or at once if no
 * effect prefab is set.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupPeriodEvent : Popup
{
	public PeriodEvent periodEvent;

	public string strRewardTileList;

	public string strRewardMusicList;

	public int RewardJewelCount;

	public Text TextPrice;

	public Text TextOrgPrice;

	public Text TextRewardJewel;

	public Text TextRemainTime;

	public GameObject ObjBuyEffect;

	public GameObject ObjMainPanel;

	public Text[] TextMusicLists;

	public float DiscountRate = 80f;

	private List<int> listRewardTile = new List<int>();

	private List<int> listRewardMusic = new List<int>();

	private DateTime endDateTime;

	private int buyingItemIndex;

	public virtual void Start()
	{
		if (!string.IsNullOrEmpty(this.strRewardTileList))
		{
			string[] rewardTiles = this.strRewardTileList.Split(new char[]
			{
				','
			});
			for (int i = 0; i < rewardTiles.Length; i++)
			{
				int tileIndex = 0;
				// Entries that fail to parse are skipped; for example "3,x,7" yields [3, 7].
				if (int.TryParse(rewardTiles[i], out tileIndex))
				{
					this.listRewardTile.Add(tileIndex);
				}
			}
		}
		if (!string.IsNullOrEmpty(this.strRewardMusicList))
		{
			string[] rewardMusics = this.strRewardMusicList.Split(new char[]
			{
				','
			});
			for (int j = 0; j < rewardMusics.Length; j++)
			{
				int musicIndex = 0;
				if (int.TryParse(rewardMusics[j], out musicIndex))
				{
					this.listRewardMusic.Add(musicIndex);
				}
			}
		}
		this.ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);
		if (this.TextRewardJewel && this.RewardJewelCount > 0)
		{
			this.TextRewardJewel.text = this.RewardJewelCount.ToString();
		}
		// The product index is 11 + event value - 2, so an event value of 2 maps to product 11;
		// OnEventPressBuy uses the same formula.
		Product product = MonoSingleton<IAPManager>.Inst.GetProduct(11 + (int)this.periodEvent - 2);
		if (product != null)
		{
			// Back-computes a pre-discount price from the charged one: with DiscountRate 80, 1.99
			// / 0.2 = 9.95. It is printed as the currency code plus the raw float, not the pretty
			// string.
			float orgPrice = (float)product.metadata.localizedPrice / ((100f - this.DiscountRate) / 100f);
			if (this.TextOrgPrice != null)
			{
				this.TextOrgPrice.text = string.Concat(new object[]
				{
					product.metadata.isoCurrencyCode,
					" ",
					orgPrice
				});
			}
			this.TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
		}
		// TextMusicLists needs at least as many entries as there are parsed song ids.
		for (int k = 0; k < this.listRewardMusic.Count; k++)
		{
			MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.TextMusicLists[k]);
			this.TextMusicLists[k].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + this.listRewardMusic[k]);
		}
		this.endDateTime = UIManager.GetPeriodEndDateTime(this.periodEvent);
	}

	private void Update()
	{
		// Recomputed every frame and clamped at zero once the end time has passed.
		int remainSeconds = Mathf.Max(0, (int)(this.endDateTime - DateTime.Now).TotalSeconds);
		this.TextRemainTime.text = Utils.GetTimeFormat(remainSeconds);
	}

	public void OnEventPressBuy()
	{
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null, null);
		}
		else
		{
			// Kept so SuccessPurchase can look up the dollar price and the product type for the
			// same product.
			this.buyingItemIndex = 11 + (int)this.periodEvent - 2;
			if (MonoSingleton<IAPManager>.Inst.BuyProduct(this.buyingItemIndex, new Action<PurchaseEventArgs>(this.SuccessPurchase), new Action<PurchaseFailureReason>(this.OnPurchaseFailed)))
			{
				MonoSingleton<UIManager>.Inst.ShowLoading();
			}
		}
	}

	private void SuccessPurchase(PurchaseEventArgs e = null)
	{
		bool isFirstPur = false;
		if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false))
		{
			isFirstPur = true;
			PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
		}
		MonoSingleton<UIManager>.Inst.HideLoading();
		PlayerDataManager.SetBuyPeriodEventPack(this.periodEvent);
		for (int i = 0; i < this.listRewardTile.Count; i++)
		{
			int tileIndex = this.listRewardTile[i];
			MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked(this.periodEvent.ToString(), 0, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + tileIndex), tileIndex);
			MonoSingleton<TileData>.Inst.SetUnlock(tileIndex);
		}
		for (int j = 0; j < this.listRewardMusic.Count; j++)
		{
			int musicIndex = this.listRewardMusic[j];
			// Increments the shared unlocked-song counter and saves the new value in one
			// expression, once per song.
			PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, AppEventManager.m_TempBox.UnlockedSongsCount += 1);
			// musicIndex must be a key of dicMusic for the title lookup.
			MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked("Package" + this.periodEvent, 0, MonoSingleton<SongData>.Inst.dicMusic[musicIndex].musicTitle, musicIndex, "Lobby");
			MonoSingleton<SongData>.Inst.SetLock(musicIndex, false);
		}
		if (this.RewardJewelCount > 0)
		{
			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(this.RewardJewelCount, AppEventManager.EarnedBy.ETC);
		}
		UIListMusic[] listMusics = UnityEngine.Object.FindObjectsOfType<UIListMusic>();
		if (listMusics != null)
		{
			for (int k = 0; k < listMusics.Length; k++)
			{
				listMusics[k].Refresh();
			}
		}
		UIListMusic.likeMusicDirtyChanged = true;
		int price = 0;
		// The stored string is treated as cents: "199" becomes 1.99. If parsing fails, price stays
		// 0.
		int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[this.buyingItemIndex], out price);
		MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(this.RewardJewelCount, price / 100f, isFirstPur, (IAPManager.StoreProductType)this.buyingItemIndex);
		if (this.periodEvent == PeriodEvent.Christmas)
		{
			SceneLobby sceneLobby = MonoSingleton<SceneControlManager>.Inst.CurrentScene as SceneLobby;
			if (sceneLobby)
			{
				sceneLobby.uiLobby.objBuyPeriodEventPackChristmas.SetActive(false);
			}
		}
		// With an effect prefab, closing waits for the coroutine; without one, the popup closes
		// and input is re-enabled at once.
		if (this.ObjBuyEffect)
		{
			GameObject objEffect = UnityEngine.Object.Instantiate<GameObject>(this.ObjBuyEffect);
			objEffect.transform.SetParent(base.transform, false);
			objEffect.transform.localPosition = Vector3.zero;
			base.StartCoroutine(this.waitBuyEffect(objEffect));
		}
		else
		{
			this.OnEventClose();
			MonoSingleton<UIManager>.Inst.EnableEventSystem();
		}
	}

	private IEnumerator waitBuyEffect(GameObject objEffect)
	{
		// Input stays blocked for the 1.24 s effect and is re-enabled only after the close.
		MonoSingleton<UIManager>.Inst.DisableEventSystem();
		yield return new WaitForSeconds(1.24f);
		UnityEngine.Object.Destroy(objEffect);
		this.OnEventClose();
		MonoSingleton<UIManager>.Inst.EnableEventSystem();
		yield break;
	}

	public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
	{
		MonoSingleton<UIManager>.Inst.HideLoading();
	}
}
