/*
 * Shows the player's selected tile sprite and its localized name. Its button opens the tile
 * collection popup, which calls Refresh when a tile is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITileSelector : MonoBehaviour
{
    public Image imgSelectedTile;
    public Text textSelectedTileName;

    private void Start()
    {
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textSelectedTileName);
        Refresh();
    }

    public void Refresh()
    {
        // TileIndex is 1-based: index 1 shows listLobbyTileSprite[0] with the name key
        // "CAT_NAME_1".
        imgSelectedTile.sprite = MonoSingleton<TileData>.Inst.listLobbyTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex - 1];
        textSelectedTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + MonoSingleton<PlayerDataManager>.Inst.TileIndex);
    }

    private void Update()
    {
    }


    public void OnPressTileSelect()
    {
        SoundSFX.Play(SFXIndex.Click);
        var v_popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTileCollection) as UIPopupTileCollection;
        // Choosing a tile in the popup refreshes this display.
        v_popup.onEventTileSelectedCallBack = Refresh;

        LongClass.mInstance.post_show_inter(-1, 500L, 5);
    }
}
