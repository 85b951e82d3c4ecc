using UnityEngine;

public class TileGameTexture : MonoBehaviour {

    public Sprite[] whiteSprites;
    public Sprite[] bonusTileSprites;

    public enum TileGameTextureType { White, BonusTile };

    public Sprite GetSprite(TileGameTextureType textureType)
    {
        int type = 0;
        // Skins 18 and up use the second sprite set, so both arrays need at least two entries.
        if (MonoSingleton<PlayerDataManager>.Inst.TileIndex >= 18)
        {
            type = 1;
        }

        switch (textureType)
        {
            case TileGameTextureType.White:
                return whiteSprites[type];
            case TileGameTextureType.BonusTile:
                return bonusTileSprites[type];
            default:
                return null;
        }
    }
}
