/*
 * Lays out one row of falling tiles across four lanes from chord data, then checks it every frame.
 * A row that still has untapped tiles when it passes the container's reference height starts the
 * fail sequence. A finished row goes back to the tile pool once its tallest tile has passed, and a
 * cleared row is reported to GameManager. enabledTileCount is the shared state: SetData sets it
 * and DecreaseEnabledTileCount lowers it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class TileRow : MonoBehaviour
{
    public List<Tile> tiles;

    private bool isBonusTile;
    private List<Chord> chords = new List<Chord>();
    private int enabledTileCount;
    private int TileIndex;
    public GameObject buttonStartNormal;
    public GameObject buttonStartEndless;

    [HideInInspector]
    public int longestTileSize = 1;

    public int currentRow { get; private set; }

    /// <summary>
    /// Resets every tile, applies chord notes, positions the lanes and starts the check coroutine;
    /// returns the sum of SetBaseData across all tiles.
    /// </summary>
    public int SetData(List<Chord> listChord, int row, bool bonusTile, int tileIndex)
    {
        int touchNumber = 0;
        chords = listChord;
        currentRow = row;
        isBonusTile = bonusTile;
        TileIndex = tileIndex;
        longestTileSize = 1;

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].ResetTile(this, currentRow);
        }

        if (chords != null)
        {
            enabledTileCount = chords.Count;

            for (int i = 0; i < chords.Count; i++)
            {
                int pos = chords[i].Row;

                // A chord's Row is the lane index into tiles, so it must lie between 0 and
                // tiles.Count - 1.
                tiles[pos].SetNoteData(chords[i].Notes, true, chords[i].SizeOfTile, TileIndex);

                // The tallest chord, in row heights, sets how far past the row the despawn check
                // waits.
                longestTileSize = Mathf.Max(longestTileSize, chords[i].SizeOfTile);
            }
        }

        // The canvas width is split into four lanes centred on zero. With width 800, laneWidth is
        // 200, so lanes sit at -300, -100, 100 and 300.
        float laneWidth = MonoSingleton<GameManager>.Inst.GetCanvasScaleWidth() / 4;

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].transform.localPosition = new Vector3(-(laneWidth + (laneWidth * 0.5F)) + (i * laneWidth), 0, 0);
            touchNumber += tiles[i].SetBaseData(isBonusTile);
        }

        if (currentRow == -1)
        {
            SetStartButton();
        }

        StartCoroutine(ProcessTile());

        return touchNumber;
    }

    /// <summary>
    /// Chords가 null 이지만 자연스러운 처리를 위해 Target으로 경우 이 메소드로 호출
    /// </summary>
    public void ResetBonusTile()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            // TileIndex is one-based here: a player tile index of 1 picks sprite 0.
            tiles[i].tileImage.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex - 1];
            tiles[i].ResetTile(null, 0);
        }
    }

    public void ResetEnabledTileCount()
    {
        enabledTileCount = 0;
    }

    IEnumerator ProcessTile()
    {
        float height = GetComponent<RectTransform>().rect.height;

        while (true)
        {
            Vector3 endPosition = transform.position;
            // With a row height of 100 and longestTileSize 3, endPosition sits 300 above the row,
            // and the fail limit below sits 100 above it.
            endPosition.y += height * longestTileSize;

            Vector3 vecTargetPosLimit = transform.position;
            vecTargetPosLimit.y += height;

            // While tiles remain, the container is tweened by the row's offset from the background
            // over half a second, each tile plays its fail routine, and the game fails.
            if (MonoSingleton<GameManager>.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(vecTargetPosLimit).y &&
                enabledTileCount > 0)
            {
                var diffValue = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - this.transform.position;

                MonoSingleton<GameManager>.Inst.tileRowContainer.transform
                    .DOLocalMoveY(MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(diffValue).y, 0.5F);

                for (int i = 0; i < tiles.Count; i++)
                {
                    StartCoroutine(tiles[i].ProcessTileFail(true));
                }

                MonoSingleton<GameManager>.Inst.FailGame();
            }

            // An emptied row waits until its tallest tile has passed before returning to the pool.
            if (MonoSingleton<GameManager>.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(endPosition).y &&
                enabledTileCount <= 0)
            {
                PoolManager.TilePool.Despawn(gameObject.transform);
            }

            if (MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))
            {
                CheckToIncreasRow();
            }

            yield return null;
        }
    }

    public void DecreaseEnabledTileCount()
    {
        --enabledTileCount;
    }

    /// <summary>
    /// Reports a clear only when no tiles remain; the per-frame call passes the default size of 1.
    /// </summary>
    public void CheckToIncreasRow(int sizeOfTile = 1)
    {
        if (enabledTileCount == 0)
        {
            MonoSingleton<GameManager>.Inst.IncreaseClearRow(sizeOfTile);
        }
    }

    /// <summary>
    /// Starts the game, then presses each target tile in this row's chord lanes so those notes
    /// count as hit, and hides both buttons.
    /// </summary>
    void GameStart(GameManager.GameMode gameMode)
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._05TouchedStartTile, -1, "N/A", -1);

        MonoSingleton<GameManager>.Inst.OnPressButtonStart(gameMode);

        if (chords != null)
        {
            for (int i = 0; i < chords.Count; i++)
            {
                int pos = chords[i].Row;

                if (tiles[pos].isTargetTile == true)
                {
                    tiles[pos].OnPointerDown();
                }
            }
        }

        buttonStartNormal.SetActive(false);
        buttonStartEndless.SetActive(false);
    }

    public void OnPressButtonGameStart()
    {
        // Clearing this flag lets a later SetStartButton show the endless button to a first-time
        // player; the endless path leaves it set.
        MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayBySession = false;
        GameStart(GameManager.GameMode.Normal);
    }

    public void OnPressButtonGameStartEndlessMode()
    {
        GameStart(GameManager.GameMode.Endless);
    }

    public void SetStartButton()
    {
        buttonStartNormal.SetActive(true);
        buttonStartEndless.SetActive(true);

        if (MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer && MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayBySession)
        {
            buttonStartEndless.SetActive(false);
        }

        // Re-enables every button text, undoing SetResumeButton hiding TextMode.
        var buttonTexts = buttonStartNormal.transform.GetComponentsInChildren<Text>();
        foreach (var text in buttonTexts)
        {
            text.gameObject.SetActive(true);
        }

        // Single-height rows hide their tiles behind the buttons; taller tiles stay visible.
        if (longestTileSize == 1)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].HideTIle();
            }
        }
    }

    /// <summary>
    /// Shows only the normal button, without its mode text, and hides all tiles whatever their
    /// height.
    /// </summary>
    public void SetResumeButton()
    {
        buttonStartNormal.SetActive(true);
        buttonStartEndless.SetActive(false);

        var buttonTexts = buttonStartNormal.transform.GetComponentsInChildren<Text>();
        foreach (var text in buttonTexts)
        {
            if (text.name == "TextMode")
            {
                text.gameObject.SetActive(false);
                continue;
            }
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].HideTIle();
        }
    }

    /// <summary>
    /// Clears each tile with no owning row when the row leaves the pool.
    /// </summary>
    public void OnDespawned()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].ResetTile(null, 0);
        }
    }
}
