/*
 * Runs one tappable tile in a row of a tile-tapping rhythm game; tiles are pooled, so ResetTile
 * gives a tile its row and parent, then SetBaseData or SetNoteData makes it a bonus or note tile.
 * A press takes one of three paths: a bonus tile grants a jewel, a target tile in a row
 * GameManager accepts scores and plays its notes, and a non-target tile ends the game. A held long
 * tile grows a fill effect each frame until its full length is reached or the pointer is released.
 * Timing comes from GameManager's currentTime and IntervalOfCreatingTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Tile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private List<Note> notes = new List<Note>();
    public bool isTargetTile { get; private set; }
    private TileRow parentTileRow;
    public Image tileImage;
    public Color rightHitColor;
    private Color wrongHitColor = Color.red;
    /// <summary>
    /// GameManager.currentTime at the press; PlayNotes measures each note's offset against the time
    /// elapsed since then.
    /// </summary>
    private double PressedTime;
    private int currentRow;
    private bool isBonusTile;
    private int sizeOfTile;
    private Coroutine playNote;
    private bool PressingTile;
    public GameObject effClickLongTile;
    public GameObject objGradation;
    public GameObject objTextEffect;
    private GameObject effBonusTile;
    public GameObject TouchSpace,TouchSpaceEmpty;
    public Image ImageTouchSpace;
    public Image ImageTouchSpaceEmpty;
    /// <summary>
    /// Indices into notes already played during the current press, so each note sounds at most
    /// once.
    /// </summary>
    private List<int> playedNoteIndex = new List<int>();
    /// <summary>
    /// Pooled markers placed along a long tile, one per note; ResetTile returns them to
    /// PoolManager.TilePool.
    /// </summary>
    private List<GameObject> listLongTileSoundSpot = new List<GameObject>();

    private Color clear = Color.clear;
    private Color white = Color.white;
    private Vector3 zero = Vector3.zero;
    private Vector3 one = Vector3.one;

    private string strPlus = "+";

    private float height, width;
    private int tileLoopValue;

    private void Awake()
    {
        // One-row tile size, read before any resize; ResetTile restores it and SetNoteData
        // multiplies the height by the tile's length.
        height = GetComponent<RectTransform>().rect.height;
        width = GetComponent<RectTransform>().rect.width;
    }

    
    public void HideTIle()
    {
        tileImage.color = clear;
    }

    /// <summary>
    /// Returns 1 if the tile became a visible bonus target and 0 otherwise. It only ever sets
    /// isTargetTile to true, so it relies on ResetTile having cleared the flag first.
    /// </summary>
    public int SetBaseData(bool bonusTile)
    {
        int bonusIndex = 0;
        isBonusTile = bonusTile;
        // The loop count is taken here and used later by PlayNotes, while SetNoteData reads
        // SongParser.loop live.
        tileLoopValue = MonoSingleton<SongParser>.Inst.loop;
        if (isBonusTile)
        {
            bool is2Tier = MonoSingleton<SongParser>.Inst.curMusic.Tier >= 2;
            // Random.Range with int arguments excludes the upper bound, so the bonus appears with
            // chance 1 in 4 at Tier 2 or higher, and 1 in 2 otherwise.
            if (Random.Range(0, is2Tier ? 4 : 2) == 0)
            {
                tileImage.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.BonusTile);
                isTargetTile = true;
                bonusIndex = 1;
            }
        }

        if (isTargetTile)
        {
            TouchSpace.SetActive(true);
            TouchSpaceEmpty.SetActive(false);
            tileImage.color = white;
        }
        else
        {
            TouchSpace.SetActive(false);
            TouchSpaceEmpty.SetActive(true);
            tileImage.color = clear;
        }
        
        return bonusIndex;
    }

    public void SetNoteData(List<Note> listNote, bool targetTile, int size, int tileIndex)
    {
        notes = listNote;
        isTargetTile = targetTile;
        sizeOfTile = size;

        // For example, a tile three rows long is three times the height cached in Awake.
        float longTileHeight = height * sizeOfTile;
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, longTileHeight);
        if (sizeOfTile > 1)
        {
            // tileIndex is 1-based in both sprite lists.
            tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[tileIndex - 1];
            objGradation.SetActive(true);
            objGradation.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, longTileHeight);
            objGradation.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(1.2f, longTileHeight - 175);

            // Start time of this tile on the song's timeline, which depends on currentRow, so
            // ResetTile must run before this. A note's offset from it, divided by the tile's
            // length in time, gives p: with an interval of 0.5, row 10 and loop 0, the tile starts
            // at 5, and a note at 5.5 in a 2-row tile gives p = 0.5/1 = 0.5.
            double tileTimeForFillTimeZero = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime - MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * MonoSingleton<SongParser>.Inst.loop;
            for (int i = 0; i < notes.Count; i++)
            {
                float p = (float)(MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - tileTimeForFillTimeZero) / (sizeOfTile * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime);
                // A note at or before the tile's start gets no marker.
                if (p > 0)
                {
                    GameObject objLongTileSoundSpot = SpawnString.Spawn(SpawnStringType.LongTileSoundSpot);
                    objLongTileSoundSpot.transform.SetParent(objGradation.transform.GetChild(1));
                    objLongTileSoundSpot.transform.localPosition = new Vector2(0, (longTileHeight - 52) * p);
                    objLongTileSoundSpot.transform.localScale = one;
                    listLongTileSoundSpot.Add(objLongTileSoundSpot);
                }
            }
        }
        else
        {
            tileImage.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[tileIndex - 1];
        }
    }

    /// <summary>
    /// Returns a pooled tile to a plain single-row state. It clears the target flag, collapses the
    /// gradation and despawns its markers, stops note playback, and sets the sprite from the
    /// player's chosen TileIndex.
    /// </summary>
    public void ResetTile(TileRow parent = null, int curRow = 0)
    {
        parentTileRow = parent;
        currentRow = curRow;

        tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex - 1];
        isTargetTile = false;
        tileImage.enabled = true;
        sizeOfTile = 1;
        objGradation.SetActive(false);
        Image[] imageArray = objGradation.GetComponentsInChildren<Image>();
        foreach (Image img in imageArray)
        {
            img.color = white;
        }
        HideTIle();
        objTextEffect.SetActive(false);
        effClickLongTile.SetActive(false);
        if (listLongTileSoundSpot.Count > 0)
        {
            foreach (GameObject objLongTileSoundSpot in listLongTileSoundSpot)
            {
                PoolManager.TilePool.Despawn(objLongTileSoundSpot.transform);
            }
        }

        listLongTileSoundSpot.Clear();

        if (playNote != null)
        {
            StopCoroutine(playNote);
        }
        
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        ImageTouchSpace.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.White);
        ImageTouchSpaceEmpty.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.White);
    }

    /// <summary>
    /// Runs every frame until each note has played. A note sounds once its offset from the tile's
    /// start is no larger than the time since the press, so playback follows the press and not the
    /// song clock. A note at offset 0 sounds on the first frame.
    /// </summary>
    private IEnumerator PlayNotes()
    {
        PressedTime = MonoSingleton<GameManager>.Inst.currentTime;

        playedNoteIndex.Clear();

        while (notes.Count > playedNoteIndex.Count)
        {
            for (int index = 0; index < notes.Count; index++)
            {
                double timeForFillTimeZero = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime - MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * tileLoopValue;
                if ((MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[index].Time) - timeForFillTimeZero <= (MonoSingleton<GameManager>.Inst.currentTime - PressedTime)) && !playedNoteIndex.Contains(index))
                {
                    SoundSFX.Play(notes[index].Key);
                    playedNoteIndex.Add(index);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only the event-system path checks isPlaying; the parameterless overload does not.
    /// </summary>
    public void OnPointerDown(PointerEventData ev)
    {
        if(!MonoSingleton<GameManager>.Inst.isPlaying)
        {
            return;
        }
        OnPointerDown();
    }

    public void OnPointerDown()
    {
        // A bonus tile counts regardless of row. Its coroutine runs on GameManager, so it keeps
        // running even if this tile is deactivated.
        if (isTargetTile && isBonusTile)
        {
            isTargetTile = false;
            tileImage.color = clear;
            MonoSingleton<GameManager>.Inst.StartCoroutine(PlayEffectBonusTile());
        }
        else if (isTargetTile && MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))
        {
            // A long tile's score is given when its hold ends, in ProcessLongTileEffect. A single
            // tile adds 1 point to both scores at once.
            if (sizeOfTile > 1)
            {
                PressingTile = true;
                StartCoroutine(ProcessLongTileEffect());
            }
            else
            {
                MonoSingleton<GameManager>.Inst.SetCurScore(1);
                MonoSingleton<GameManager>.Inst.SetOrgScore(1);

                StartCoroutine(PlayEffectClickTile());
            }
            // Cleared before the row is notified, so a second press cannot take this branch again.
            isTargetTile = false;
            parentTileRow.DecreaseEnabledTileCount();
            parentTileRow.CheckToIncreasRow(sizeOfTile);
            // Kept so OnPointerUp and ResetTile can stop playback.
            playNote = StartCoroutine(PlayNotes());
        }
        else if(!isTargetTile && MonoSingleton<GameManager>.Inst.clearRow <= currentRow && !isBonusTile)
        {
            tileImage.sprite = null;
            tileImage.color = wrongHitColor;

            Vector3 BGPosition = MonoSingleton<GameManager>.Inst.ImgBG.transform.position;
            // When the failed tile lies below the background image's position, the row container
            // slides by that vertical gap over 0.5 s to bring the tile back up.
            if(BGPosition.y > transform.position.y)
            {
                Vector3 returnDistance = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - transform.position;
                MonoSingleton<GameManager>.Inst.tileRowContainer.transform.DOLocalMoveY(MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(returnDistance).y, 0.5f);
            }
            
            StartCoroutine(ProcessTileFail(false));
            MonoSingleton<GameManager>.Inst.clearRow = currentRow;
            MonoSingleton<GameManager>.Inst.FailGame();
        }
    }

    public void OnPointerUp(PointerEventData ev)
    {
        OnPointerUp();
    }

    /// <summary>
    /// A release only matters for long tiles. It ends the fill loop and stops note playback, so
    /// notes later in the tile stay silent if the tile is let go early.
    /// </summary>
    public void OnPointerUp()
    {
        if (sizeOfTile > 1)
        {
            PressingTile = false;
            if (playNote != null)
            {
                StopCoroutine(playNote);
            }
        }
    }

    /// <summary>
    /// The full value, 2*size-1, is added to the original score at once, and the earned value n
    /// goes to the current score when the hold ends. The fill starts at one row's height, so n is
    /// at least 1. For a 3-row tile the original score gets +5; a release after two rows gives b =
    /// 2 and n = 3, and a full hold gives n = 5.
    /// </summary>
    private IEnumerator ProcessLongTileEffect()
    {
        MonoSingleton<GameManager>.Inst.SetOrgScore(sizeOfTile * 2 - 1);
        float effectWidth = GetComponent<RectTransform>().rect.width;
        float effectOneHeight = parentTileRow.GetComponent<RectTransform>().rect.height;
        effClickLongTile.SetActive(true);
        effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(effectWidth, effectOneHeight);

        float t = effectOneHeight;
        // The cap sits 30 above the full length, so t/effectOneHeight can reach sizeOfTile and end
        // the loop.
        float calibratedEffectHeight = effectOneHeight * sizeOfTile + 30f;
        int n = 0;
        while (PressingTile)
        {
            t += Time.deltaTime * MonoSingleton<GameManager>.Inst.ShowingTimePerTile / MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime;
            t = Mathf.Min(t, calibratedEffectHeight);
            effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(effectWidth, t);

            //1타일 경과 마다 증가
            int b = (int)(t / effectOneHeight);
            n = b * 2 - 1;

            if (b == sizeOfTile)
            {
                objTextEffect.SetActive(true);
                objTextEffect.GetComponentInChildren<Text>().text = strPlus + n;
                tileImage.color = rightHitColor;
                effClickLongTile.SetActive(false);
                Image[] imageArray = objGradation.GetComponentsInChildren<Image>();
                foreach (Image img in imageArray)
                {
                    img.color = rightHitColor;
                }
                break;
            }

            yield return null;
        }

        MonoSingleton<GameManager>.Inst.SetCurScore(n);
    }

    /// <summary>
    /// Blinks the tile five times, 0.2 s per step and 2 s in all. With tileOn false each cycle
    /// shows, waits, hides and waits, so the tile ends hidden. With tileOn true each cycle waits,
    /// hides, waits and shows, so the tile ends visible.
    /// </summary>
    public IEnumerator ProcessTileFail(bool tileOn)
    {
        for (int i = 0; i < 5; i++)
        {
            if (tileOn)
            {
                yield return new WaitForSeconds(0.2f);
            }

            tileImage.enabled = !tileOn;
            if (sizeOfTile > 1)
            {
                objGradation.SetActive(!tileOn);
            }
            yield return new WaitForSeconds(0.2f);

            tileImage.enabled = tileOn;
            if (sizeOfTile > 1)
            {
                objGradation.SetActive(tileOn);
            }
            if (!tileOn)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    private IEnumerator PlayEffectClickTile()
    {
        yield return new WaitForSeconds(0.033f);
        tileImage.color = rightHitColor;
    }

    /// <summary>
    /// Plays the jewel sound, saves one jewel and starts GameManager's jewel effect.
    /// </summary>
    IEnumerator PlayEffectBonusTile()
    {
        SoundSFX.Play(SFXIndex.GetBonusJewel);
        MonoSingleton<GameManager>.Inst.SaveJewel(1);
        MonoSingleton<GameManager>.Inst.PlayEffectGetJewel();
        yield return null;
    }
}
