/*
 * Builds the four scenes in code and registers them with EngineHost by name, then registers the
 * prefabs they fetch. FirstLoad makes a splash plus a Managers root kept across scene loads, which
 * holds the manager components and the top menu. Lobby builds the two tabbed song lists and the
 * shop buttons, and Game builds the play canvas around the hit line. TestTool sets up a song
 * parser fed by an input field. Each builder creates objects, adds the game components and assigns
 * the fields those components read, taking prefabs from EngineHost by name.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The scenes, as the engine would load them from their scene files: the objects and the
    /// values the game's code reads. The numbers of songs and tiles follow the sheets in Resources.
    /// </summary>
    static class Scenes
    {
        /// <summary>
        /// Sheets and sprites are numbered from 1. SongCount 6 loads music_1 to music_6, and
        /// TileCount 6 builds LobbyTile1 to LobbyTile6, and likewise SingleTile and LongTile.
        /// </summary>
        public const int SongCount = 6;
        public const int TileCount = 6;
        /// <summary>
        /// Every full-screen root uses these sizes, and rows and lists take CanvasWidth, including
        /// the ones built in Prefabs.
        /// </summary>
        public const float CanvasWidth = 720f, CanvasHeight = 1280f;

        /// <summary>
        /// Scene builders call EngineHost.GetPrefab, so Prefabs.Register must run before any scene
        /// is built. Program.Boot calls this before EngineHost.BuildScene.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene("FirstLoad", FirstLoad);
            EngineHost.RegisterScene("Lobby", Lobby);
            EngineHost.RegisterScene("Game", Game);
            EngineHost.RegisterScene("TestTool", TestTool);
            Prefabs.Register();
        }

        static void FirstLoad()
        {
            GameObject splash = Obj("SceneFirstLoad", null, 0f, 0f, CanvasWidth, CanvasHeight);
            splash.AddComponent<SceneFirstLoad>();
            Label("Title", splash.transform, "", "APP_NAME");

            // The managers and the top menu stay for the whole run.
            GameObject root = Obj("Managers", null, 0f, 0f, CanvasWidth, CanvasHeight);
            // Managers is a root object, so DontDestroyOnLoad keeps it alive through later scene
            // loads, along with every manager and the top menu added under it below.
            Object.DontDestroyOnLoad(root);
            Transform r = root.transform;
            Add<SceneControlManager>("SceneControlManager", r);
            Add<LocalizingStringManager>("LocalizingStringManager", r);
            Add<SoundManager>("SoundManager", r);

            UIManager ui = Add<UIManager>("UIManager", r);
            // The loading modal is a child of UIManager and is passed through Inactive. Its Image
            // sits on the same object and serves as imgBackground.
            GameObject loading = Inactive(Obj("ModalLoading", ui.transform, 0f, 0f, CanvasWidth, CanvasHeight));
            ui.modalLoading = loading.AddComponent<UIModalLoading>();
            ui.modalLoading.imgBackground = loading.AddComponent<Image>();
            ui.PrefabGetJewelEffect = EngineHost.GetPrefab("Effect/GetJewel");

            Add<PopupManager>("PopupManager", r);
            Add<BannerManager>("BannerManager", r);
            Add<SongParser>("SongParser", r);

            SongData songData = Add<SongData>("SongData", r);
            var songs = new List<TextAsset>();
            // Resources.Load returns null for a missing sheet, so the list still gets SongCount
            // entries, with null in that slot.
            for (int i = 1; i <= SongCount; i++) songs.Add(Resources.Load<TextAsset>("music_" + i));
            // listMusicFile is assigned through Set by its field name, not directly.
            Set(songData, "listMusicFile", songs);

            TileData tileData = Add<TileData>("TileData", r);
            tileData.listLobbyTileSprite = Sprites("LobbyTile");
            tileData.listSingleTileSprite = Sprites("SingleTile");
            tileData.listLongTileSprite = Sprites("LongTile");

            Add<PlayerDataManager>("PlayerDataManager", r);
            QuestManager quest = Add<QuestManager>("QuestManager", r);
            Add<AppEventManager>("AppEventManager", r);
            Add<FacebookManager>("FacebookManager", r);
            Add<GPGSManager>("GPGSManager", r);
            Add<IAPManager>("IAPManager", r);
            Add<AdNetworkManager>("AdNetworkManager", r);
            Add<IRVManager>("IRVManager", r);
            Add<FFCrossPromotion>("FFCrossPromotion", r);
            Add<LocalNotificationManager>("LocalNotificationManager", r);
            Add<GameServerLogManager>("GameServerLogManager", r);
            Add<EventSystem>("EventSystem", r);

            // TopMenu returns the Alarm object under the DailyQuest button, and QuestManager keeps
            // it as objDailyQuestClearAlarm.
            quest.objDailyQuestClearAlarm = TopMenu(r);
        }

        /// <summary>
        /// Returns TileCount sprites in order, named prefix plus 1 to TileCount. For example,
        /// SingleTile gives SingleTile1 to SingleTile6.
        /// </summary>
        static List<Sprite> Sprites(string prefix)
        {
            var list = new List<Sprite>();
            for (int i = 1; i <= TileCount; i++) list.Add(Sprite(prefix + i));
            return list;
        }

        /// <summary>The top menu; returns the daily quest alarm badge.</summary>
        static GameObject TopMenu(Transform parent)
        {
            GameObject go = Obj("TopMenu", parent, 0f, 580f, CanvasWidth, 120f);
            UITopMenu menu = go.AddComponent<UITopMenu>();
            Transform t = go.transform;
            // Sound is on in the scene as authored.
            menu.toggleSound = Tgl("SoundToggle", t, true, menu, "OnPressButtonSoundOnOff");
            menu.effDecreaseJewel = Obj("EffDecreaseJewel", t);
            menu.objGoogleRank = Btn("GoogleRank", t, menu, "OnPressButtonRank");

            // The free jewel widget shows from the first result on (UIPopupGameResult turns it on).
            GameObject bonus = Inactive(Obj("JewelTimeBonus", t));
            UIFreeJewelByTime freeJewel = bonus.AddComponent<UIFreeJewelByTime>();
            freeJewel.TextRewardJewelCount = Label("RewardJewelCount", bonus.transform);
            // ButtonFree and RemainTime are both passed through Inactive, and UIFreeJewelByTime
            // keeps both of them along with their labels.
            freeJewel.ObjButtonFree = Inactive(Btn("ButtonFree", bonus.transform, freeJewel, "OnPressViewAD"));
            freeJewel.ObjButtonRemainTime = Inactive(Obj("RemainTime", bonus.transform));
            freeJewel.TextRemainTime = Label("TextRemainTime", freeJewel.ObjButtonRemainTime.transform);
            menu.objJewelTimeBonus = bonus;

            menu.jewelUpdate = Label("Jewel", t).gameObject.AddComponent<JewelUpdate>();
            GameObject jewelShop = Btn("JewelShop", t, menu, "OnPressButtonJewelShop");
            // This reuses the Image on the JewelShop button object. GetComponent returns null if
            // that object has none.
            menu.ImageJewelPlusForShop = jewelShop.GetComponent<Image>();

            GameObject selector = Obj("TileSelector", t);
            menu.uiTileSelector = selector.AddComponent<UITileSelector>();
            menu.uiTileSelector.imgSelectedTile = Img("SelectedTile", selector.transform);
            menu.uiTileSelector.textSelectedTileName = Label("SelectedTileName", selector.transform);
            // The Button goes on the selector object itself, so the whole selector is pressable,
            // and it calls UITileSelector.OnPressTileSelect.
            Wire(selector.AddComponent<Button>(), menu.uiTileSelector, "OnPressTileSelect");

            menu.objVIPMail = Btn("VIPMail", t, menu, "OnPressVIPMail");
            Btn("Credits", t, menu, "OnPressButtonCredits");
            Btn("Share", t, menu, "OnPressButtonShareWithFriends");
            GameObject dailyQuest = Btn("DailyQuest", t, menu, "OnPressButtonDailyQuest");
            return Obj("Alarm", dailyQuest.transform);
        }

        static void Lobby()
        {
            GameObject sceneObj = Obj("SceneLobby", null);
            SceneLobby scene = sceneObj.AddComponent<SceneLobby>();

            GameObject canvas = Obj("Lobby", null, 0f, 0f, CanvasWidth, CanvasHeight);
            Transform t = canvas.transform;
            UILobby lobby = canvas.AddComponent<UILobby>();
            scene.uiLobby = lobby;

            Image background = Img("Background", t, "LobbyBackground");
            // The replacement array's first entry is null, and its second is the Christmas
            // background.
            background.gameObject.AddComponent<UIReplaceSpriteByPeriodEvent>().replaceSprites = new[] { null, Sprite("LobbyBackgroundChristmas") };

            Image logo = Img("Logo", t, "Logo");
            // The logo keeps its Logo sprite and also holds a Korean and a Japanese sprite, with
            // setNativeSize on.
            LocalizingImageSelector selector = logo.gameObject.AddComponent<LocalizingImageSelector>();
            selector.setNativeSize = true;
            selector.SpriteKorean = Sprite("LogoKorean");
            selector.SpriteJapanese = Sprite("LogoJapanese");

            GameObject deco = Obj("ChristmasDeco", t);
            // The deco object and its Snow image are tied to PeriodEvent.Christmas.
            deco.AddComponent<UIActivateByPeriodEvent>().periodEvent = PeriodEvent.Christmas;
            Img("Snow", deco.transform);

            GameObject tabs = Obj("Tabs", t, 0f, 460f, CanvasWidth, 80f);
            tabs.AddComponent<PopupOpenTweener>().ObjMainPanel = tabs;
            // The ToggleGroup lets only one of the two tabs be on at a time. Both tabs call
            // OnPressToggleTabMenu, and TabMusic starts on.
            ToggleGroup group = tabs.AddComponent<ToggleGroup>();
            Toggle tabMusic = Tgl("TabMusic", tabs.transform, true, lobby, "OnPressToggleTabMenu");
            Toggle tabLike = Tgl("TabLike", tabs.transform, false, lobby, "OnPressToggleTabMenu");
            tabMusic.group = group;
            tabLike.group = group;
            Label("Label", tabMusic.transform, "Music", "TAB_MUSIC");
            Label("Label", tabLike.transform, "Like", "TAB_LIKE");
            lobby.ToggleTabMenu = new[] { tabMusic, tabLike };
            // ToggleTabMenu and ObjListMenus share the order Music then Like, so index 0 pairs the
            // Music tab with MusicList. LikeList is passed through Inactive, matching its tab
            // starting off.
            lobby.ObjListMenus = new[] { SongList("MusicList", t, UILobby.TabMenu.Music), Inactive(SongList("LikeList", t, UILobby.TabMenu.Like)) };

            lobby.ObjCrossPromotionIcon = Btn("CrossPromotionIcon", t, lobby, "OnPressCrossPromotionIcon");
            lobby.objBuyVIPPackageButton = Btn("BuyVIP", t, lobby, "OnPressButtonBuyVIPPackage");
            lobby.objBuyAdFreeButton = Btn("BuyAdFree", t, lobby, "OnPressButtonBuyAdFree");
            lobby.objBuyPeriodEventPackChristmas = Btn("BuyChristmasPack", t, lobby, "OnPressButtonPeriodEventChristmas");
            lobby.objBuyJewelPackage = Btn("BuyJewelPack", t, lobby, "OnPressButtonBuyJewelPackage");
            Label("Notice", t, "Tap the play button of a song", "LOBBY_NOTICE").gameObject.AddComponent<LocalizingFont>();

            GameObject banner = Obj("XPMBanner", t, 0f, -560f, CanvasWidth, 120f);
            FFCrossPromotionImage xpm = banner.AddComponent<FFCrossPromotionImage>();
            xpm.Source = FFXPMSource.Banner;
            xpm.ActiveOrDeactiveGameObject = Obj("BannerImage", banner.transform);
            xpm.TargetImage = xpm.ActiveOrDeactiveGameObject.AddComponent<RawImage>();
            Wire(xpm.ActiveOrDeactiveGameObject.AddComponent<Button>(), xpm, "OnPressDownloadButton");
        }

        /// <summary>
        /// Builds one song list for the given tab. Each list gets the normal, new and like item
        /// prefabs and a Content object as its content.
        /// </summary>
        static GameObject SongList(string name, Transform parent, UILobby.TabMenu tab)
        {
            GameObject go = Obj(name, parent, 0f, -40f, CanvasWidth, 900f);
            UIListMusic list = go.AddComponent<UIListMusic>();
            list.tabMenu = tab;
            list.prefabItemListMusic = EngineHost.GetPrefab("UI/ItemListMusic");
            list.prefabItemListMusicNew = EngineHost.GetPrefab("UI/ItemListMusicNew");
            list.prefabItemListMusicLike = EngineHost.GetPrefab("UI/ItemListMusicLike");
            // The explicit cast needs Content's transform to be a RectTransform, or it throws
            // InvalidCastException.
            list.content = (RectTransform)Obj("Content", go.transform).transform;
            return go;
        }

        static void Game()
        {
            // SceneGame sits on its own root and gets the GamePool prefab. GameManager is a
            // separate root below.
            Obj("SceneGame", null).AddComponent<SceneGame>().PrefabGamePool = EngineHost.GetPrefab("GamePool");

            // The hit line is the world origin; the screen is the canvas above and below it.
            GameObject canvas = Obj("Canvas", null, 0f, 500f, CanvasWidth, CanvasHeight);
            Transform c = canvas.transform;
            GameManager game = Obj("GameManager", null).AddComponent<GameManager>();
            game.canvasScaler = canvas.AddComponent<CanvasScaler>();
            game.ImgBG = Img("Background", c, "GameBackground");
            // Inactive is given the GameObject, so the Image is fetched back with GetComponent.
            game.ImgTierChageEffectBG = Inactive(Img("TierChangeBackground", c).gameObject).GetComponent<Image>();
            // The canvas sits at 500 and HitLine at -500 under it, so 500 + (-500) = 0 puts the
            // hit line at the origin. Tile rows go into RowContainer under HitLine.
            game.tileRowContainer = Obj("RowContainer", Obj("HitLine", c, 0f, -500f, CanvasWidth, 0f).transform).transform;
            // GameManager keeps the TileRow component of the prefab that Prefabs registered as
            // TileRow.
            game.tileRowPrefab = EngineHost.GetPrefab("TileRow").GetComponent<TileRow>();
            game.PosStartButton = Obj("PosStartButton", c, 0f, -75f).transform;
            // The normal and Christmas sets each hold three backgrounds, numbered 1 to 3 in the
            // same order.
            game.arraySpriteBG = new[] { Sprite("GameBackground1"), Sprite("GameBackground2"), Sprite("GameBackground3") };
            game.arraySpriteBGEventChristmas = new[] { Sprite("GameBackgroundChristmas1"), Sprite("GameBackgroundChristmas2"), Sprite("GameBackgroundChristmas3") };

            GameObject tier = Inactive(Obj("UITier", c, 0f, 560f));
            game.UITier = tier;
            // Objs is asked for three Star and three Crown objects under UITier, which is passed
            // through Inactive above.
            game.ObjTierStar = Objs(tier.transform, "Star", 3);
            game.ObjTierCrown = Objs(tier.transform, "Crown", 3);
            game.textScore = Label("Score", c, "0");
            game.textDesc = Label("Desc", c);
            game.UIJewel = Inactive(Obj("UIJewel", c, 0f, 480f));
            Label("JewelCount", game.UIJewel.transform, "0");
            game.objButtonStartCancel = Btn("StartCancel", c, game, "OnPressButtonStartCancel");

            // TileGameTexture is its own root object, and its two white and two bonus sprites
            // reach GameManager through tileGameTextures.
            TileGameTexture textures = Obj("TileGameTexture", null).AddComponent<TileGameTexture>();
            textures.whiteSprites = new[] { Sprite("White1"), Sprite("White2") };
            textures.bonusTileSprites = new[] { Sprite("BonusTile1"), Sprite("BonusTile2") };
            game.tileGameTextures = textures;
        }

        static void TestTool()
        {
            Obj("SceneTestTool", null).AddComponent<SceneTestTool>().PrefabGamePool = EngineHost.GetPrefab("GamePool");
            // Unity UI gets no pointer or keyboard events without an EventSystem, so the input
            // field below depends on this one.
            Add<EventSystem>("EventSystem", null);

            // The tool never plays, so its game manager only answers that no song is playing.
            Add<GameManager>("GameManager", null).enabled = false;

            GameObject tool = Obj("SongParser", null);
            SongParser parser = tool.AddComponent<SongParser>();
            parser.isTestTool = true;
            parser.inputField = Add<InputField>("InputField", tool.transform);
            // Each change to the input field's text calls SongParser.OnValueChanged, and the
            // Feedback label is kept as parser.feedback.
            Wire(parser.inputField.onValueChanged, parser, "OnValueChanged");
            parser.feedback = Label("Feedback", tool.transform);
        }
    }
}
