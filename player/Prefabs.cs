/*
 * Builds each prefab in code and registers a builder for it with EngineHost under the name the
 * game asks for, whether that name is a load path or a scene field. Builders make a root object,
 * attach the game component and fill its fields with child objects, and wire buttons to that
 * component's handlers by method name. GamePool and ItemListMusic fetch other prefabs back through
 * EngineHost.GetPrefab, so those names must already be registered when they run. Popups.Register
 * adds the popup prefabs last.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The prefabs, as the engine would load them from their prefab files: the ones the code loads
    /// by path (Popup/&lt;PopupType&gt;, Banner/QuestProgress) and the ones the scenes point at.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Scenes.Register calls this, and Program.Boot calls Scenes.Register before
        /// EngineHost.BuildScene, so every name here exists before a scene builder looks it up.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterPrefab("TileRow", TileRow);
            EngineHost.RegisterPrefab("LongTileSoundSpot", () => Img("LongTileSoundSpot", null).gameObject);
            EngineHost.RegisterPrefab("GamePool", GamePool);
            EngineHost.RegisterPrefab("UI/ItemListMusic", ItemListMusic);
            EngineHost.RegisterPrefab("UI/ItemListMusicNew", () => Label("ItemListMusicNew", null, "New songs are coming soon", "LIST_MUSIC_NEW").gameObject);
            EngineHost.RegisterPrefab("UI/ItemListMusicLike", () => Label("ItemListMusicLike", null, "Like songs to keep them here", "LIST_MUSIC_LIKE").gameObject);
            // Each pass of the foreach has its own icon variable, so each lambda captures its own
            // name: UI/StarOn, UI/StarOff, UI/CrownOn and UI/CrownOff.
            foreach (string icon in new[] { "StarOn", "StarOff", "CrownOn", "CrownOff" })
                EngineHost.RegisterPrefab("UI/" + icon, () => TierIcon(icon));
            EngineHost.RegisterPrefab("UI/TouchThis", () => Label("TouchThis", null, "Touch this!", "TOUCH_THIS").gameObject);
            EngineHost.RegisterPrefab("Effect/GetJewel", () => Img("GetJewel", null).gameObject);
            EngineHost.RegisterPrefab("Banner/QuestProgress", QuestProgressBanner);
            Popups.Register();
        }

        /// <summary>
        /// One board row holds four tiles side by side plus two start buttons. Both buttons are
        /// passed through Inactive and call the row's own handlers by name.
        /// </summary>
        static GameObject TileRow()
        {
            GameObject go = Obj("TileRow", null, 0f, 0f, Scenes.CanvasWidth, 285f);
            TileRow row = go.AddComponent<TileRow>();
            row.tiles = new System.Collections.Generic.List<Tile>();
            // Tiles go into row.tiles in order, Tile1 to Tile4. Each is CanvasWidth / 4 wide, so
            // 720 / 4 = 180, and the four fill the 720-wide row.
            for (int i = 1; i <= 4; i++) row.tiles.Add(Tile("Tile" + i, go.transform));

            row.buttonStartNormal = Inactive(Btn("ButtonStartNormal", go.transform, row, "OnPressButtonGameStart"));
            // The normal button carries two labels, Start and Normal, while the endless one below
            // has only its mode label.
            Label("TextStart", row.buttonStartNormal.transform, "Start");
            Label("TextMode", row.buttonStartNormal.transform, "Normal");
            row.buttonStartEndless = Inactive(Btn("ButtonStartEndless", go.transform, row, "OnPressButtonGameStartEndlessMode"));
            Label("TextMode", row.buttonStartEndless.transform, "Endless");
            return go;
        }

        static Tile Tile(string name, Transform parent)
        {
            GameObject go = Obj(name, parent, 0f, 0f, Scenes.CanvasWidth / 4f, 285f);
            Tile tile = go.AddComponent<Tile>();
            tile.tileImage = go.AddComponent<Image>();
            tile.rightHitColor = new Color(1f, 1f, 1f, 0.3f);
            tile.TouchSpace = Obj("TouchSpace", go.transform);
            tile.ImageTouchSpace = tile.TouchSpace.AddComponent<Image>();
            tile.TouchSpaceEmpty = Obj("TouchSpaceEmpty", go.transform);
            tile.ImageTouchSpaceEmpty = tile.TouchSpaceEmpty.AddComponent<Image>();
            // Fill and Line are children of Gradation, so in Unity they show only while Gradation
            // is active.
            tile.objGradation = Inactive(Obj("Gradation", go.transform));
            Img("Fill", tile.objGradation.transform);
            Img("Line", tile.objGradation.transform);
            tile.effClickLongTile = Inactive(Img("EffClickLongTile", go.transform).gameObject);
            tile.objTextEffect = Inactive(Obj("TextEffect", go.transform));
            Label("Text", tile.objTextEffect.transform);
            return tile;
        }

        /// <summary>
        /// The pool is named TilePool and holds the TileRow and LongTileSoundSpot prefabs. Both are
        /// looked up by name, which is why Register registers them before GamePool.
        /// </summary>
        static GameObject GamePool()
        {
            GameObject go = Obj("GamePool", null);
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = "TilePool";
            pool.prefabs.Add(EngineHost.GetPrefab("TileRow").transform);
            pool.prefabs.Add(EngineHost.GetPrefab("LongTileSoundSpot").transform);
            return go;
        }

        /// <summary>
        /// The icon name is passed as both the object name and the third argument of Img. The
        /// LayoutElement lets a layout group lay the icon out, such as the GridLayoutGroup that
        /// ItemListMusic puts on IconTier.
        /// </summary>
        static GameObject TierIcon(string name)
        {
            Image icon = Img(name, null, name);
            icon.gameObject.AddComponent<LayoutElement>();
            return icon.gameObject;
        }

        static GameObject ItemListMusic()
        {
            GameObject go = Obj("ItemListMusic", null, 0f, 0f, Scenes.CanvasWidth, 152f);
            Transform t = go.transform;
            ItemListMusic item = go.AddComponent<ItemListMusic>();
            item.textIndex = Label("Index", t);
            item.musicTitle = Label("Title", t);
            item.musicComposer = Label("Composer", t);
            item.StarBadge = Obj("StarBadge", t);
            item.CrownBadge = Obj("CrownBadge", t);
            item.LockBadge = Inactive(Obj("LockBadge", t));
            item.LockStepOpenBadge = Inactive(Obj("LockStepOpenBadge", t));
            // This text is a child of LockStepOpenBadge, so it shows only while that badge is
            // active. The price label sits under BtnUnlockJewel the same way.
            item.textStepOpenDesc = Label("StepOpenDesc", item.LockStepOpenBadge.transform);
            item.NewBadge = Inactive(Obj("NewBadge", t));
            item.HotBadge = Inactive(Obj("HotBadge", t));
            item.BtnPlay = Btn("BtnPlay", t, item, "OnPressButtonPlay");
            item.BtnPlay.AddComponent<Animator>();
            item.BtnUnlockJewel = Inactive(Btn("BtnUnlockJewel", t, item, "OnPressButtonUnlockJewel"));
            item.textPrice = Label("Price", item.BtnUnlockJewel.transform);
            item.BtnUnlockAd = Inactive(Btn("BtnUnlockAd", t, item, "OnPressButtonUnlockAd"));
            item.iconTier = Obj("IconTier", t).transform;
            item.gridLayout = item.iconTier.gameObject.AddComponent<GridLayoutGroup>();
            // The four tier icons and TouchThis are fetched by name, so they must be registered by
            // the time this builder runs.
            item.prefabActiveStar = EngineHost.GetPrefab("UI/StarOn");
            item.prefabInactiveStar = EngineHost.GetPrefab("UI/StarOff");
            item.prefabActiveCrown = EngineHost.GetPrefab("UI/CrownOn");
            item.prefabinactiveCrown = EngineHost.GetPrefab("UI/CrownOff");
            item.ToggleLike = Tgl("ToggleLike", t, false, item, "OnPressToggleLike");
            item.prefabTouchThis = EngineHost.GetPrefab("UI/TouchThis");
            return go;
        }

        /// <summary>
        /// This is registered as Banner/QuestProgress, the path BannerManager.Open builds from
        /// BannerType.QuestProgress.
        /// </summary>
        static GameObject QuestProgressBanner()
        {
            GameObject go = Obj("QuestProgress", null, 0f, 500f, Scenes.CanvasWidth, 160f);
            BannerQuestProgress banner = go.AddComponent<BannerQuestProgress>();
            banner.TextTitle = Label("Title", go.transform);
            banner.TextDesc = Label("Desc", go.transform);
            banner.TextProgress = Label("Progress", go.transform);
            return go;
        }
    }
}
