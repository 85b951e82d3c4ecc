/*
 * Returns a White or BonusTile sprite that matches the player's tile skin. Skins with TileIndex 18
 * or higher use the second entry of each array; all others use the first.
 */
using UnityEngine;

public class TileGameTexture : MonoBehaviour {

    public Sprite[] whiteSprites;
    public Sprite[] bonusTileSprites;

    public enum TileGameTextureType { White, BonusTile };

    public Sprite GetSprite(TileGameTextureType textureType)
    {
        int spriteIndex = 0;
        if (MonoSingleton<PlayerDataManager>.Inst.TileIndex >= 18)
        {
            spriteIndex = 1;
        }

        switch (textureType)
        {
            case TileGameTextureType.White:
                return whiteSprites[spriteIndex];
            case TileGameTextureType.BonusTile:
                return bonusTileSprites[spriteIndex];
            default:
                return null;
        }
    }
}
