using System;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The popup prefabs PopupManager loads as Popup/&lt;PopupType&gt;, with the inspector values the
    /// popups read. Each has a main panel and its buttons wired as in the editor.
    /// </summary>
    static class Popups
    {
        public static void Register()
        {
            Add(PopupType.PopupBuyAdFree, () => TimedOffer<UIPopupBuyAdFree>("PopupBuyAdFree"));
            Add(PopupType.PopupBuyVIPPackage, () => TimedOffer<UIPopupBuyVIP>("PopupBuyVIPPackage"));
            Add(PopupType.PopupBuyPeriodEventPackChristmas, ChristmasPack);
            Add(PopupType.PopupContinueGame, ContinueGame);
            Add(PopupType.PopupCredit, () => Message<UIPopupCredits>("PopupCredit", "Made with love by the studio", "POPUP_CREDITS_MESSAGE"));
            Add(PopupType.PopupDailyBonus, DailyBonus);
            Add(PopupType.PopupDailyQuest, DailyQuest);
            Add(PopupType.PopupGameResult, GameResult);
            Add(PopupType.PopupJewelShopDiscount, JewelShop);
            Add(PopupType.PopupNetworkOffline, () => Message<UIPopupNetworkOffline>("PopupNetworkOffline", "No network connection", "POPUP_NETWORK_OFFLINE_MESSAGE"));
            Add(PopupType.PopupNewSong, NewSong);
            Add(PopupType.PopupRewardJewel, RewardJewel);
            Add(PopupType.PopupShareWithFriends, ShareWithFriends);
            Add(PopupType.PopupTileCollection, TileCollection);
            Add(PopupType.PopupTutorial, Tutorial);
            for (int i = 1; i <= 7; i++)
            {
                int index = i;
                Add(PopupType.PopupSpecialPack_1 + (i - 1), () => SpecialPack(index));
            }
            Add(PopupType.PopupGDPR, Gdpr);
            Add(PopupType.PopupCrossPromotion2, CrossPromotion);
            Add(PopupType.PopupRewardAd, RewardAd);
            Add(PopupType.PopupInterstitialAd, () => Message<UIPopupInterstitialAd>("PopupInterstitialAd", "Advertisement", "POPUP_INTERSTITIAL_AD_MESSAGE"));
        }

        static void Add(PopupType type, Func<GameObject> definition)
        {
            EngineHost.RegisterPrefab("Popup/" + type, definition);
        }

        static T Create<T>(string name, out Transform panel) where T : Popup
        {
            GameObject go = Obj(name, null, 0f, 0f, Scenes.CanvasWidth, Scenes.CanvasHeight);
            T popup = go.AddComponent<T>();
            panel = Obj("MainPanel", go.transform, 0f, 0f, 600f, 800f).transform;
            return popup;
        }

        static GameObject Close(Popup popup, Transform panel)
        {
            return Btn("Close", panel, popup, "OnEventClose");
        }

        static GameObject Message<T>(string name, string message, string key) where T : Popup
        {
            Transform panel;
            T popup = Create<T>(name, out panel);
            Label("Message", panel, message, key);
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject TimedOffer<T>(string name) where T : Popup
        {
            Transform panel;
            T popup = Create<T>(name, out panel);
            GameObject remain = Obj("RemainTime", panel);
            Set(popup, "ObjMainPanel", panel.gameObject);
            Set(popup, "TextPrice", Label("Price", panel));
            Set(popup, "TextRemainTime", Label("TextRemainTime", remain.transform));
            Btn("Buy", panel, popup, "OnEventPressBuy");
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject ChristmasPack()
        {
            Transform panel;
            UIPopupPeriodEvent popup = Create<UIPopupPeriodEvent>("PopupBuyPeriodEventPackChristmas", out panel);
            popup.periodEvent = PeriodEvent.Christmas;
            popup.strRewardTileList = "5,6";
            popup.strRewardMusicList = "4,6";
            popup.RewardJewelCount = 200;
            popup.ObjMainPanel = panel.gameObject;
            popup.TextPrice = Label("Price", panel);
            popup.TextOrgPrice = Label("OrgPrice", panel);
            popup.TextRewardJewel = Label("RewardJewel", panel);
            popup.TextRemainTime = Label("RemainTime", panel);
            popup.TextMusicLists = Labels(panel, "Music", 2);
            Btn("Buy", panel, popup, "OnEventPressBuy");
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject ContinueGame()
        {
            Transform panel;
            UIPopupContinueGame popup = Create<UIPopupContinueGame>("PopupContinueGame", out panel);
            popup.imgGaugeTime = Img("Gauge", panel);
            popup.textRemainTime = Label("RemainTime", panel);
            popup.textRemainScoreByNextTier = Label("Text", Obj("RemainScore", panel).transform);
            GameObject tiers = Obj("Tiers", panel);
            popup.gridLayout = tiers.AddComponent<GridLayoutGroup>();
            popup.ObjTierStar = Objs(tiers.transform, "Star", 3);
            popup.ObjTierCrown = Objs(tiers.transform, "Crown", 3);
            popup.objReviveNowDesc = Label("ReviveNow", panel, "Revive now for a new best!", "POPUP_GAME_CONTINUE_REVIVE_NOW").gameObject;
            popup.objNewBest = Inactive(Label("NewBest", panel, "Beat your best", "POPUP_GAME_CONTINUE_NEW_BEST").gameObject);
            popup.objReviveForAdButton = Btn("ReviveForAD", panel, popup, "OnPressButtonReviveForAD");
            popup.objReviveForJewel = Btn("ReviveForJewel", panel, popup, "OnPressButtonReviveForJewel");
            popup.textPriceOfRevive = Label("Price", popup.objReviveForJewel.transform);
            popup.objReviveForFree = Btn("ReviveForFree", panel, popup, "OnPressOneTimeFree");
            Btn("GoToLobby", panel, popup, "OnPressButtonGotoLobby");
            return popup.gameObject;
        }

        static GameObject DailyBonus()
        {
            Transform panel;
            UIPopupDailyBonus popup = Create<UIPopupDailyBonus>("PopupDailyBonus", out panel);
            popup.ObjMainPanel = panel.gameObject;
            popup.TextRewardJewelCount = Label("RewardJewelCount", panel);
            popup.ObjButtonClaim = Btn("Claim", panel, popup, "OnPressClaim");
            popup.ObjButtonViewAD = Btn("ViewAD", panel, popup, "OnPressViewAD");
            popup.TextRemainADCount = Label("RemainADCount", popup.ObjButtonViewAD.transform);
            popup.ObjCloseButton = Btn("Close", panel, popup, "OnPressCloseButtonByUser");
            return popup.gameObject;
        }

        static GameObject DailyQuest()
        {
            Transform panel;
            UIPopupDailyQuest popup = Create<UIPopupDailyQuest>("PopupDailyQuest", out panel);
            for (int i = 0; i < 3; i++)
            {
                Transform quest = Obj("Quest" + (i + 1), panel).transform;
                popup.TextTitle[i] = Label("Title", quest);
                popup.TextDesc[i] = Label("Desc", quest);
                popup.TextRewardJewelCount[i] = Label("RewardJewelCount", quest);
                popup.TextMissionProgress[i] = Label("Progress", quest);
                popup.ObjButtonsClaim[i] = Inactive(Btn("Claim", quest, popup, "OnPressRecvRewardQuest", i));
                popup.ObjInfoCompleted[i] = Inactive(Label("Completed", quest, "Completed").gameObject);
            }
            popup.ObjShareButton = Btn("Share", panel, popup, "OnPressButtonShare");
            popup.TextAllMissionProgress = Label("AllMissionProgress", panel);
            popup.TextAllCompleteRewardJewelCount = Label("AllCompleteRewardJewelCount", panel);
            GameObject allComplete = Obj("AllComplete", panel);
            popup.ObjsActiveByAllComplete = new[] { allComplete };
            popup.ButtonAllCompleteReward = Btn("ClaimAll", allComplete.transform, popup, "OnPressRecvRewardAllComplete").GetComponent<Button>();
            Btn("ClaimAllByAD", allComplete.transform, popup, "OnPressRecvRewardAllCompleteByAD");
            popup.ObjInfoAllCompleted = Inactive(Label("AllCompleted", panel, "All completed", "POPUP_DAILY_QUEST_ALL_COMPLETED").gameObject);
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject GameResult()
        {
            Transform panel;
            UIPopupGameResult popup = Create<UIPopupGameResult>("PopupGameResult", out panel);
            popup.textMusicName = Label("MusicName", panel);
            popup.textScore = Label("Score", panel);
            popup.textBestScore = Label("BestScore", panel);
            popup.iconNewBest = Obj("NewBest", panel);
            popup.ObjIconsStar = Obj("Stars", panel);
            popup.ObjIconsCrown = Obj("Crowns", panel);
            popup.PosStars = Array.ConvertAll(Objs(popup.ObjIconsStar.transform, "Star", 3), go => go.transform);
            popup.PosCrowns = Array.ConvertAll(Objs(popup.ObjIconsCrown.transform, "Crown", 3), go => go.transform);
            popup.textRewardJewel = Label("RewardJewel", panel);
            GameObject doubleJewel = Btn("DoubleJewelByAD", Obj("DoubleJewel", panel).transform, popup, "OnPressDoubleJewelByAD");
            popup.textRewardDoubleJewelByAD = Label("Text", doubleJewel.transform);
            popup.ToggleLikeSong = Tgl("ToggleLike", panel, false, popup, "OnPressToggleLike");

            popup.objRecommendSong = Obj("RecommendSong", panel);
            Transform recommend = popup.objRecommendSong.transform;
            popup.textRecommendSongTitle = Label("Title", recommend);
            popup.textRecommendSongComposer = Label("Composer", recommend);
            popup.ObjRecommendSongBackPlay = Obj("BackPlay", recommend);
            popup.btnRecommedSongPlay = Btn("Play", popup.ObjRecommendSongBackPlay.transform, popup, "OnPressButtonRecommendSongPlay");
            popup.ObjRecommendSongBackUnlock = Obj("BackUnlock", recommend);
            popup.btnRecommedSongUnlock = Btn("UnlockJewel", popup.ObjRecommendSongBackUnlock.transform, popup, "OnPressButtonRecommendSongUnlockJewel");
            popup.txtRecommendSongPrice = Label("Price", popup.btnRecommedSongUnlock.transform);
            popup.btnRecommedSongUnlockAd = Btn("UnlockAD", popup.ObjRecommendSongBackUnlock.transform, popup, "OnPressButtonRecommendUnlockAd");

            Btn("Retry", panel, popup, "OnPressButtonRetry");
            Btn("Lobby", panel, popup, "OnPressButtonGoToLobby");
            return popup.gameObject;
        }

        static GameObject JewelShop()
        {
            Transform panel;
            UIPopupJewelShopDiscount popup = Create<UIPopupJewelShopDiscount>("PopupJewelShopDiscount", out panel);
            popup.textCurJewel = Label("CurJewel", panel);
            int[] counts = { 1000, 2100, 4400 };
            float[] prices = { 0.99f, 1.99f, 3.99f };
            int[] more = { 0, 10, 20 };
            for (int i = 0; i < 3; i++)
            {
                popup.itemNormal[i] = JewelItem("Item" + (i + 1), panel, counts[i], prices[i], more[i]);
                Wire(popup.itemNormal[i].gameObject.AddComponent<Button>(), popup, "OnPressPurchaseButton", i);
            }
            popup.itemAd = JewelItem("ItemAD", panel, 5, 0f, 0);
            Wire(popup.itemAd.gameObject.AddComponent<Button>(), popup, "OnPressShowAd");
            for (int i = 0; i < popup.effPurchaseJewel.Length; i++)
                popup.effPurchaseJewel[i] = Inactive(Obj("EffPurchaseJewel" + (i + 1), panel));
            GameObject cat = Btn("Cat", panel, popup, "OnPressCat");
            popup.AnimatorCat = cat.AddComponent<Animator>();
            Btn("RestorePurchase", panel, popup, "OnPressRestorePurchase");
            Close(popup, panel);
            return popup.gameObject;
        }

        static ItemJewelShop JewelItem(string name, Transform parent, int count, float price, int morePercent)
        {
            ItemJewelShop item = Obj(name, parent).AddComponent<ItemJewelShop>();
            item.jewelCount = count;
            item.jewelPrice = price;
            item.morePercent = morePercent;
            item.textJewelCount = Label("JewelCount", item.transform);
            item.textJewelPrice = Label("JewelPrice", item.transform);
            item.textJewelMore = Label("JewelMore", item.transform);
            item.textPrevDiscountPrice = Label("PrevDiscountPrice", item.transform);
            return item;
        }

        static GameObject NewSong()
        {
            Transform panel;
            UIPopupNewSong popup = Create<UIPopupNewSong>("PopupNewSong", out panel);
            popup.ObjMainPanel = panel.gameObject;
            popup.TextNewSongTitles = Labels(panel, "NewSong", 5);
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject RewardJewel()
        {
            Transform panel;
            UIPopupRewardJewel popup = Create<UIPopupRewardJewel>("PopupRewardJewel", out panel);
            popup.ObjMainPanel = panel.gameObject;
            popup.TextRecvedJewelCount = Label("RecvedJewelCount", panel);
            popup.ObjButton = Btn("OK", panel, popup, "OnEventClose");
            popup.ObjButtonByAD = Btn("DoubleByAD", panel, popup, "OnPressDoubleJewelByAD");
            return popup.gameObject;
        }

        static GameObject ShareWithFriends()
        {
            Transform panel;
            Popup popup = Create<Popup>("PopupShareWithFriends", out panel);
            Label("Message", panel, "Invite your friends", "POPUP_SHARE_MESSAGE");
            GameObject share = Btn("Share", panel, popup, "OnEventOK");
            Wire(share.GetComponent<Button>(), popup, "OnEventClose");
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject TileCollection()
        {
            Transform panel;
            UIPopupTileCollection popup = Create<UIPopupTileCollection>("PopupTileCollection", out panel);
            popup.TextCurrentTileName = Label("CurrentTileName", panel);
            Transform grid = Obj("Grid", panel).transform;
            popup.BaseItemListTile = TileItem(grid);
            popup.ObjComingSoon = Label("ComingSoon", grid, "More pets are coming soon", "POPUP_TILE_COMING_SOON").gameObject;
            Close(popup, panel);
            return popup.gameObject;
        }

        static ItemListTile TileItem(Transform grid)
        {
            GameObject go = Obj("ItemListTile", grid);
            Transform t = go.transform;
            ItemListTile item = go.AddComponent<ItemListTile>();
            item.ImageTile = Btn("Tile", t, item, "OnPressSelectTile").GetComponent<Image>();
            item.NewBadge = Obj("NewBadge", t);
            item.HotBadge = Obj("HotBadge", t);
            item.PremiumBadge = Obj("PremiumBadge", t);
            item.ObjButtonAd = Btn("ButtonAD", t, item, "OnPressAD");
            item.ObjButtonJewel = Btn("ButtonJewel", t, item, "OnPressBuyByJewel");
            item.TextJewelPrice = Label("Price", item.ObjButtonJewel.transform);
            item.ObjSelectedFrame = Obj("SelectedFrame", t);
            item.ObjLockByJewel = Obj("LockByJewel", t);
            item.ObjLockByAD = Obj("LockByAD", t);
            item.TextAdCount = Label("AdCount", item.ObjLockByAD.transform);
            item.ObjLockIcons = Objs(item.ObjLockByAD.transform, "LockIcon", 3);
            return item;
        }

        static GameObject Tutorial()
        {
            Transform panel;
            UIPopupTutorial popup = Create<UIPopupTutorial>("PopupTutorial", out panel);
            Label("Step1", panel, "Tap the tiles from the bottom up", "POPUP_TUTORIAL_STEP_1");
            popup.bg2 = Label("Step2", panel, "Hold the long tiles", "POPUP_TUTORIAL_STEP_2").gameObject;
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject SpecialPack(int index)
        {
            Transform panel;
            string name = "PopupSpecialPack_" + index;
            UIPopupSpecialPack popup;
            if (index >= 4 && index <= 6)
            {
                var songPack = Create<UIPopupSpecialPackSong>(name, out panel);
                songPack.TextSongLists = Labels(panel, "Song", index - 3);
                popup = songPack;
            }
            else
            {
                popup = Create<UIPopupSpecialPack>(name, out panel);
            }
            popup.PackageIndex = index;
            popup.ObjMainPanel = panel.gameObject;
            popup.TextDesc = Label("Desc", panel);
            popup.TextOrgPrice = Label("OrgPrice", panel);
            popup.TextPrice = Label("Price", panel);
            popup.TextRewardJewel = Label("RewardJewel", panel);
            popup.TextDiscount = Label("Discount", panel);
            Btn("Buy", panel, popup, "OnEventPressBuy");
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject Gdpr()
        {
            Transform panel;
            UIPopupGDPR popup = Create<UIPopupGDPR>("PopupGDPR", out panel);
            Label("Message", panel, "We use your data to improve the game and show ads.", "POPUP_GDPR_MESSAGE");
            Btn("ShowDetails", panel, popup, "OnPressButtonShowDetails");
            Btn("OK", panel, popup, "OnEventClose");
            return popup.gameObject;
        }

        static GameObject CrossPromotion()
        {
            Transform panel;
            UIPopupCrossPromotion2 popup = Create<UIPopupCrossPromotion2>("PopupCrossPromotion2", out panel);
            foreach (string game in new[] { "MatchHero", "GrowTower", "CandyBlast", "GumFly", "LoveEmoji", "Rich" })
                Btn(game, panel, popup, "OnPressCrossPromotion", game);
            Close(popup, panel);
            return popup.gameObject;
        }

        static GameObject RewardAd()
        {
            Transform panel;
            UIPopupRewardAd popup = Create<UIPopupRewardAd>("PopupRewardAd", out panel);
            Label("Message", panel, "Advertisement");
            popup.imgGaugeTime = Img("Gauge", panel);
            popup.textRemainTime = Label("RemainTime", panel);
            popup.btnClose = Close(popup, panel);
            return popup.gameObject;
        }
    }
}
