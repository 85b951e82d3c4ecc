/*
 * Runs one play session of a falling-tile rhythm game. It spawns pooled tile rows above the
 * screen, scrolls their container down at a speed tied to the current BPM, and tracks score, tier
 * and jewel rewards. Start lays out the first rows, and OnPressButtonStart launches GameLoop,
 * which spawns one row each time elapsed time passes IntervalOfCreatingTime times createdNoteRow.
 * IncreaseClearRow raises tier and BPM and re-times that loop; at song end ProcessBonusTime
 * borrows the same counters and then restores them. Pause, failure and retry all hinge on
 * isPlaying, which both loops check every frame, and on finding the row whose currentRow equals
 * clearRow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening.Plugins.Options;
using UnityEngine.Events;
using System.Linq;

public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Seconds between two row spawns, always derived from curBPM through GetDurationOfSingleNote.
    /// </summary>
    public float IntervalOfCreatingTime = 0f;
    public float curBPM = 0f;
    public float currentTime;
    public Transform tileRowContainer;

    public TileRow tileRowPrefab;
    /// <summary>
    /// Used as the vertical spacing between rows and as the distance the container scrolls per
    /// interval, so rows arrive exactly as fast as they are spawned.
    /// </summary>
    public readonly float ShowingTimePerTile = 285f;

    /// <summary>
    /// Local y of the most recently spawned row; each spawn adds ShowingTimePerTile before placing
    /// the row.
    /// </summary>
    private float lastTileGeneratedPosition = 1200f;

    private List<Chord> ChordsOfCurrentRow;

    /// <summary>
    /// Index of the next row to spawn; multiplied by IntervalOfCreatingTime it also gives the time
    /// at which that spawn is due.
    /// </summary>
    private int createdNoteRow = 0;
    /// <summary>
    /// Index of the next row the player has to clear, used to find the row to rebuild on pause or
    /// retry.
    /// </summary>
    public int clearRow = 0;

    /// <summary>
    /// Kept so ProcessBonusTime can stop a running tier effect.
    /// </summary>
    private Coroutine upgradeTier;

    public bool isPlaying
    {
        get;
        private set;
    }
    public bool isBonusPlaying
    {
        get;
        private set;
    }
    public int retryCount
    {
        get;
        private set;
    }

    // 저장된 보상 보석
    public int savedJewel
    {
        get;
        private set;
    }
    // 보너스 구간의 보석 = 저장된 보상 보석 + 보너스 보석
    public int bonusJewel
    {
        get;
        private set;
    }

    public CanvasScaler canvasScaler = null;

    public Sprite[] arraySpriteBG;
    public Sprite[] arraySpriteBGEventChristmas;

    public Image ImgBG;
    public Image ImgTierChageEffectBG;

    public GameObject[] ObjTierStar = new GameObject[3];
    public GameObject[] ObjTierCrown = new GameObject[3];

    public GameObject UITier;
    public Text textScore;
    public Text textDesc;

    public GameObject UIJewel;
    public Transform PosStartButton;

    public GameObject EffDecreaseJewel;
    public GameObject EffStarOn;
    public GameObject EffCrownOn;

    public GameObject objButtonStartCancel;

    public enum GameMode
    {
        Normal,
        Endless
    }

    public int curScore
    {
        get;
        private set;
    }
    public int orgScore
    {
        get;
        private set;
    }
    public TileGameTexture tileGameTextures;

    /// <summary>
    /// -1 means no tier reached yet; IncreaseClearRow raises it by one per upgrade point.
    /// </summary>
    public int tier = -1;
    /// <summary>
    /// Counts upgrades alongside tier but is used only to pick the BPM formula.
    /// </summary>
    private int subTier = -1;

    /// <summary>
    /// Cached vectors reused for each spawned row's position and scale.
    /// </summary>
    private Vector3 zero = Vector3.zero;
    private Vector3 one = Vector3.one;

    [HideInInspector]
    public GameMode gameMode;

    /// <summary>
    /// Separates resuming after PauseGame from a first start or a retry in OnPressButtonStart.
    /// </summary>
    bool isPausing = false;

    /// <summary>
    /// ResetData has to run first so BPM, interval and the spawn height are set before the opening
    /// rows are placed.
    /// </summary>
    void Start()
    {
        ResetData();

        MonoSingleton<SongData>.Inst.SetPlayCount(MonoSingleton<SongParser>.Inst.curMusic.index, ++MonoSingleton<SongParser>.Inst.curMusic.playCount);
        MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount++;



        //인터스티셜 광고 플레이카운트 처리
        MonoSingleton<PlayerDataManager>.Inst.PlayCountForInterstitialAd++;



        //앱 이벤트 Game Started() , Initial launch funnel(게임 시작) 기록
        AppEventManager.m_TempBox.sessionGamePlayCount++;
        MonoSingleton<AppEventManager>.Inst.SendAppEventGameStarted(MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index);
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._98GameStarted);
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textDesc);

        // Six song rows plus one leading row with index -1 and no chords are placed before play
        // starts.
        int createTileNum = 6;

        // Equals IntervalOfCreatingTime times the createdNoteRow value of 6 reached after the
        // loop, so GameLoop spawns the next row as soon as time advances.
        currentTime = IntervalOfCreatingTime * createTileNum;

        for (int i = -1; i < createTileNum; i++)
        {
            lastTileGeneratedPosition += ShowingTimePerTile;
            // The leading row passes null chords and row -1 to SetData.
            if (i == -1)
            {
                GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
                clone.transform.SetParent(tileRowContainer);
                clone.transform.localPosition = zero;
                clone.transform.localScale = one;

                TileRow tileRow = clone.GetComponent<TileRow>();
                tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
                
                // New rows go to the front of the sibling list, so rows spawned later draw behind
                // earlier ones.
                tileRow.transform.SetAsFirstSibling();

                tileRow.SetData(null, i, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
            }
            else
            {
                ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
                GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
                clone.transform.SetParent(tileRowContainer);
                clone.transform.localPosition = zero;
                clone.transform.localScale = one;

                TileRow tileRow = clone.GetComponent<TileRow>();
                tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
                
                tileRow.transform.SetAsFirstSibling();
                tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

                createdNoteRow += 1;
            }
        }

        // Shifts the container down by six row heights to bring the pre-placed rows into view;
        // with ShowingTimePerTile 285 that is -1710.
        tileRowContainer.transform.localPosition = new Vector3(0f, -ShowingTimePerTile * createTileNum, 0f);
        objButtonStartCancel.SetActive(true);

        // The tutorial popup opens only while the stored flag is still false.
        if (!PlayerPrefsX.GetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, false))
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTutorial, null, null, null);
        }
    }

    /// <summary>
    /// Runs for the whole session and only idles while isPlaying is false, so pause and retry never
    /// restart it.
    /// </summary>
    private IEnumerator GameLoop()
    {
        // Endless play switches to rushBPM once, when the loop first starts.
        if (retryCount == 0 && gameMode == GameMode.Endless)
        {
            curBPM = MonoSingleton<SongParser>.Inst.rushBPM;
            IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
        }

        ObjTierStar[0].SetActive(true);

        while (true)
        {
            if (isPlaying)
            {
                currentTime += Time.deltaTime;

                // With an interval of 0.5 s and createdNoteRow at 10, the next row spawns once
                // currentTime exceeds 5 s; one row spawns per frame at most.
                if (currentTime > IntervalOfCreatingTime * createdNoteRow)
                {
                    // At the song's end, when the parser's loop value is 1, bonus time runs to
                    // completion before any further normal row is spawned.
                    if (MonoSingleton<SongParser>.Inst.IsEndOfSong(createdNoteRow) && MonoSingleton<SongParser>.Inst.loop == 1)
                    {
                        isBonusPlaying = true;
                        yield return StartCoroutine(ProcessBonusTime());
                        isBonusPlaying = false;

                        // Re-derives the interval from curBPM and lines currentTime up with
                        // createdNoteRow so spawning resumes on schedule after the bonus.
                        IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
                        currentTime = IntervalOfCreatingTime * createdNoteRow;

                        // Normal mode ends here: the result popup gets tier, score, jewels, BPM
                        // and retries, then the lobby loads and the loop exits; Endless continues
                        // spawning.
                        if (gameMode == GameMode.Normal)
                        {
                            UIPopupGameResult result = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
                            result.SetData(tier, curScore, savedJewel, (int)curBPM, retryCount, GameMode.Normal);

                            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);

                            break;
                        }
                    }

                    ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);

                    lastTileGeneratedPosition += ShowingTimePerTile;

                    GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
                    clone.transform.SetParent(tileRowContainer);
                    clone.transform.localPosition = zero;
                    clone.transform.localScale = one;

                    TileRow tileRow = clone.GetComponent<TileRow>();
                    tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
                    
                    tileRow.transform.SetAsFirstSibling();
                    tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

                    createdNoteRow += 1;
                }

                // Scroll speed is 285 divided by the interval per second, e.g. 570 units per
                // second at a 0.5 s interval.
                tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shows the reached tier for about three seconds. Tiers 0 to 2 light a star and can change the
    /// background, tiers 3 to 5 hide the stars and light crown tier % 3, and the score text comes
    /// back at the end.
    /// </summary>
    IEnumerator EffectUpgradeTier()
    {
        UITier.SetActive(true);
        textScore.gameObject.SetActive(false);
        UIJewel.SetActive(true);
        PlayEffectGetJewel();

        if (tier < 3)
        {
            // The background changes only when the default sprite array has an entry for this
            // tier.
            if (arraySpriteBG.Length > tier)
            {
                StartCoroutine(ProcessFadeBG(tier));
            }

            ObjTierStar[tier].SetActive(true);
            GameObject eff2 = Instantiate(EffStarOn, ObjTierStar[tier].transform);
            eff2.transform.localPosition = Vector3.zero;

            yield return new WaitForSeconds(1f);

            Destroy(eff2);
        }
        else if (tier < 6)
        {
            // Crowns replace stars, so all three stars are switched off first.
            foreach (GameObject objStar in ObjTierStar)
            {
                objStar.SetActive(false);
            }

            ObjTierCrown[tier % 3].SetActive(true);
            GameObject effCrown = Instantiate(EffCrownOn, ObjTierCrown[tier% 3].transform);
            effCrown.transform.localPosition = Vector3.zero;

            yield return new WaitForSeconds(1f);
            Destroy(effCrown);
        }

        // Adds two seconds to the one-second effect before the tier and jewel UI is hidden.
        yield return new WaitForSeconds(2f);

        UITier.SetActive(false);
        textScore.gameObject.SetActive(true);
        UIJewel.SetActive(false);
    }

    /// <summary>
    /// Plays a jewel bonus run after the song's last row, reusing the normal spawn timing, and
    /// afterwards puts the row counter, spawn height, time and container position back.
    /// </summary>
    IEnumerator ProcessBonusTime()
    {
        SoundSFX.Play(SFXIndex.BonusTimeStart);

        // Stops a running tier effect so its delayed UI reset does not fire during the bonus.
        if(upgradeTier != null)
        {
            StopCoroutine(upgradeTier);
        }

        StartCoroutine(ProcessShowingTextDesc(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_BONUS_TIME")));

        UIJewel.SetActive(true);
        UITier.SetActive(false);

        // Snapshot of the spawn state, restored after the bonus so the song continues where it
        // stopped.
        float prevCurrentTime = currentTime;
        float prevLastTileGeneratedPosition = lastTileGeneratedPosition;
        int prevCreatedNotedRows = createdNoteRow;

        Vector3 prevPosition = tileRowContainer.transform.localPosition;

        int WaitDestroying = 0;
        int bonusTileCount = 0;

        // Works out to 18 bonus tiles for songs whose Tier is below 2 and 8 otherwise, in either
        // mode.
        int settedBonusTileCount = 8;
        if(gameMode == GameMode.Normal && MonoSingleton<SongParser>.Inst.curMusic.Tier < 2)
        {
            settedBonusTileCount = 18;
        }
        else if(gameMode == GameMode.Endless)
        {
            if(MonoSingleton<SongParser>.Inst.curMusic.Tier >= 2)
            {
                settedBonusTileCount = 8;

            }
            else
            {
                settedBonusTileCount = 18;

            }
        }

        int createdBonusRowCount = 0;
        List<TileRow> listBonusTiled = new List<TileRow>();
        // Ends once the number of empty intervals reaches the number of bonus rows plus one, which
        // gives the last bonus rows time to scroll through.
        while (WaitDestroying < createdBonusRowCount + 1)
        {
            if(isPlaying)
            {
                currentTime += Time.deltaTime;

                if (currentTime > IntervalOfCreatingTime * createdNoteRow)
                {
                    // SetData in bonus mode returns a tile count; if every row returned 2 with a
                    // target of 8, four rows would spawn and then five empty intervals would
                    // follow.
                    if (bonusTileCount < settedBonusTileCount)
                    {
                        lastTileGeneratedPosition += ShowingTimePerTile;
                        createdNoteRow++;

                        GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
                        clone.transform.SetParent(tileRowContainer);
                        clone.transform.localPosition = zero;
                        clone.transform.localScale = one;

                        TileRow tileRow = clone.GetComponent<TileRow>();
                        tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
                        
                        tileRow.transform.SetAsFirstSibling();
                        bonusTileCount += tileRow.SetData(null, createdNoteRow, true, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
                        listBonusTiled.Add(tileRow);

                        Debug.Log("bonusTileCOunt = " + bonusTileCount);

                        createdBonusRowCount++;
                    }
                    else
                    {
                        // After the target is reached, no rows are spawned, but the counters still
                        // advance so the scroll timing stays the same.
                        WaitDestroying++;

                        lastTileGeneratedPosition += ShowingTimePerTile;
                        createdNoteRow++;
                    }
                }

                tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
            }

            yield return null;
        }

        // Each bonus row is reset, and only rows still active are returned to the pool.
        foreach(TileRow bonusTile in listBonusTiled)
        {
            bonusTile.ResetBonusTile();
            if (bonusTile.gameObject.activeSelf)
                PoolManager.TilePool.Despawn(bonusTile.transform);
        }
        listBonusTiled.Clear();

        // Restoring these four values discards all bonus rows from the timeline, so the next
        // GameLoop spawn uses the pre-bonus row index.
        currentTime = prevCurrentTime;
        lastTileGeneratedPosition = prevLastTileGeneratedPosition;
        createdNoteRow = prevCreatedNotedRows;

        tileRowContainer.transform.localPosition = prevPosition;

        StartCoroutine(ProcessShowingTextDesc(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_ENDLESS_TIME")));

        UIJewel.SetActive(false);
    }

    /// <summary>
    /// Shows a message in place of the score for three seconds; UITier stays hidden afterwards.
    /// </summary>
    IEnumerator ProcessShowingTextDesc(string text)
    {
        textScore.gameObject.SetActive(false);
        UITier.SetActive(false);
        textDesc.gameObject.SetActive(true);

        textDesc.text = text;

        yield return new WaitForSeconds(3f);

        textScore.gameObject.SetActive(true);
        textDesc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Brings the session state back to its starting values and resets the song parser.
    /// </summary>
    void ResetData()
    {
        MonoSingleton<UIManager>.Inst.WatchedADInGamePlay = false;

        currentTime = 0f;
        createdNoteRow = 0;

        curBPM = MonoSingleton<SongParser>.Inst.bpm;
        IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);

        // Starts the spawn height two row heights above the canvas top, e.g. 1920 + 570 = 2490.
        lastTileGeneratedPosition = GetCanvasScaleHeight() + ShowingTimePerTile * 2f;

        tileRowContainer.transform.localPosition = Vector3.zero;

        tier = -1;

        UITier.SetActive(false);
        UIJewel.SetActive(false);

        textScore.gameObject.SetActive(true);
        textDesc.gameObject.SetActive(false);

        // The score is zeroed first because SetCurScore adds to it; the call then refreshes the
        // label.
        curScore = 0;
        SetCurScore(0);

        clearRow = 0;

        for(int i = 0; i < 3; i++)
        {
            ObjTierStar[i].SetActive(false);
            ObjTierCrown[i].SetActive(false);
        }

        MonoSingleton<SongParser>.Inst.ResetData();
    }

    /// <summary>
    /// Called for the first start, for resuming after a pause and after a retry; each of them sets
    /// isPlaying so the running loop moves again.
    /// </summary>
    public void OnPressButtonStart(GameMode gameMode)
    {
        objButtonStartCancel.SetActive(false);

        // Only the first start records the mode and starts GameLoop.
        if (retryCount == 0 && !isPausing)
        {
            this.gameMode = gameMode;
            StartCoroutine(GameLoop());
        }

        // The pet sound is skipped when resuming from a pause.
        if (!isPausing)
        {
            PlayPetSound();
        }

        isPausing = false;

        isPlaying = true;
    }

    /// <summary>
    /// The sound index is ClickNote1 offset by the Voice value of the selected tile skin.
    /// </summary>
    void PlayPetSound()
    {
        SoundSFX.Play(SFXIndex.ClickNote1 + MonoSingleton<TileData>.Inst.dicTileSheetData[MonoSingleton<PlayerDataManager>.Inst.TileIndex].Voice);
    }

    /// <summary>
    /// Scales singleKeyDuration by 120 / bpm, e.g. 0.5 s at 150 BPM gives 0.4 s.
    /// </summary>
    public float GetDurationOfSingleNote(float bpm)
    {
        return MonoSingleton<SongParser>.Inst.singleKeyDuration / (bpm / 120f);
    }

    /// <summary>
    /// Rescales a time given in singleKeyDuration units to the current BPM, e.g. 1.0 at 240 BPM
    /// gives 1.0 × 120 / 240 = 0.5.
    /// </summary>
    public double ChangeIntervalForCurBPM(double time)
    {
        return time / MonoSingleton<SongParser>.Inst.singleKeyDuration * GetDurationOfSingleNote(curBPM);
    }

    /// <summary>
    /// Adds value to the score rather than setting it.
    /// </summary>
    public void SetCurScore(int value)
    {
        curScore += value;
        textScore.text = curScore.ToString();

        // Pulses the score text to 1.2× and back over 0.2 s.
        Sequence seq = DOTween.Sequence();
        seq.Append(textScore.transform.DOScale(1.2f, 0.1f));
        seq.Append(textScore.transform.DOScale(1f, 0.1f));

        seq.Play();
    }

    public void SetOrgScore(int value)
    {
        orgScore += value;
    }

    /// <summary>
    /// True only for the row the player must clear next.
    /// </summary>
    public bool IsClearRow(int row)
    {
        return clearRow == row;
    }

    /// <summary>
    /// The upgrade check uses clearRow before value is added, so it tests the row just cleared.
    /// </summary>
    public void IncreaseClearRow(int value)
    {
        // An upgrade raises tier and subTier together, pays jewels for tiers below 6 and raises
        // the BPM.
        if (MonoSingleton<SongParser>.Inst.GetUpgradePointOfTier(clearRow))
        {
            subTier++;
            tier++;

            if (tier < 6)
            {
                SaveJewel(GetJewelCountAboutTier(tier));
                upgradeTier = StartCoroutine(EffectUpgradeTier());

                Debug.Log("TIER : " + tier);
            }

            if (gameMode == GameMode.Normal)
            {
                // In Normal mode the first three upgrades add bpmIncrementPerLoop each, e.g. 100
                // BPM with 10 gives 110, 120 and 130; from the fourth on, the rush formula starts
                // at rushBPM plus one increment.
                if (subTier < 3)
                {
                    curBPM = MonoSingleton<SongParser>.Inst.bpm + (subTier + 1) * MonoSingleton<SongParser>.Inst.bpmIncrementPerLoop;
                }
                else
                {
                    curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (subTier - 2) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
                }
            }
            else if (gameMode == GameMode.Endless)
            {
                // Endless mode starts at rushBPM plus one rush increment for the first upgrade.
                curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (subTier + 1) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
            }

            IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
            // Re-aligns currentTime with the new interval; without this a shorter interval would
            // spawn one row per frame until caught up, and a longer one would stall spawning.
            currentTime = IntervalOfCreatingTime * createdNoteRow;
        }

        clearRow += value;
    }

    public void FailGame()
    {
        StartCoroutine(ProcessGameFail());
    }

    /// <summary>
    /// Called from the continue popup. It drops the rows already cleared, rebuilds the row at
    /// clearRow and places a resume button at the start button position.
    /// </summary>
    private void RestartGame()
    {
        retryCount += 1;

        // Ends as the row whose currentRow equals clearRow, or null when none matches; the steps
        // below expect a match.
        TileRow tileRowBaseTile = null;
        foreach (Transform tileRow in tileRowContainer)
        {
            tileRowBaseTile = tileRow.GetComponent<TileRow>();
            
            if (tileRowBaseTile != null && tileRow.GetComponent<TileRow>().currentRow == clearRow)
            {
                tileRowBaseTile = tileRow.GetComponent<TileRow>();
                break;
            }

            tileRowBaseTile = null;
        }
        // Returns to the pool only active rows below clearRow.
        foreach (Transform tileRow in tileRowContainer)
        {
            TileRow currentTileRow = tileRow.GetComponent<TileRow>();

            if(currentTileRow != null && tileRow.GetComponent<TileRow>().currentRow < clearRow && currentTileRow.gameObject.activeSelf)
            {
                PoolManager.TilePool.Despawn(currentTileRow.transform);
            }

        }

        // The new row sits one row height below the base row and is then moved in world space onto
        // PosStartButton.
        GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
        clone.transform.SetParent(tileRowContainer);
        clone.transform.localPosition = new Vector3(0, tileRowBaseTile.transform.localPosition.y - ShowingTimePerTile);
        clone.transform.localScale = one;

        TileRow newTileRow = clone.GetComponent<TileRow>();
        newTileRow.transform.SetAsLastSibling();

        newTileRow.SetData(null, 0, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
        newTileRow.transform.position = PosStartButton.transform.position;

        // Resets every tile of the base row so the player can replay it.
        for(int i = 0; i < tileRowBaseTile.tiles.Count; i++)
        {
            tileRowBaseTile.tiles[i].ResetTile();
            tileRowBaseTile.tiles[i].SetBaseData(false);
        }

        tileRowBaseTile.ResetEnabledTileCount();
        newTileRow.SetResumeButton();
    }

    /// <summary>
    /// Ignored during bonus time; otherwise stops the scroll and turns the row at clearRow back
    /// into playable tiles with a resume button on it.
    /// </summary>
    public void PauseGame()
    {
        if (isBonusPlaying)
        {
            return;
        }

        isPlaying = false;
        isPausing = true;

        TileRow tileRowBaseTile = null;
        foreach(Transform tileRow in tileRowContainer)
        {
            tileRowBaseTile = tileRow.GetComponent<TileRow>();
            
            if(tileRowBaseTile != null && tileRow.GetComponent<TileRow>().currentRow == clearRow)
            {
                tileRowBaseTile = tileRow.GetComponent<TileRow>();
                break;
            }

            tileRowBaseTile = null;
        }

        // Like RestartGame, but the resume button goes on the base row itself and the new row
        // stays at its computed position.
        GameObject clone = SpawnString.Spawn(SpawnStringType.TileRow);
        clone.transform.SetParent(tileRowContainer);
        clone.transform.localPosition = new Vector3(0, tileRowBaseTile.transform.localPosition.y - ShowingTimePerTile);
        clone.transform.localScale = one;

        TileRow newTileRow = clone.GetComponent<TileRow>();
        newTileRow.transform.SetAsLastSibling();

        newTileRow.SetData(null, 0, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

        for (int i = 0; i < tileRowBaseTile.tiles.Count; i++)
        {
            tileRowBaseTile.tiles[i].ResetTile();
            tileRowBaseTile.tiles[i].SetBaseData(false);
        }

        tileRowBaseTile.ResetEnabledTileCount();
        tileRowBaseTile.SetResumeButton();
    }

    /// <summary>
    /// Width of the canvas rect, in canvas units rather than screen pixels.
    /// </summary>
    public float GetCanvasScaleWidth()
    {
        return canvasScaler.GetComponent<RectTransform>().rect.width;
    }
    public float GetCanvasScaleHeight()
    {
        return canvasScaler.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// Stops the scroll, waits two seconds, then offers a continue whose callback is RestartGame.
    /// </summary>
    IEnumerator ProcessGameFail()
    {
        SoundSFX.Play(SFXIndex.Fail);

        isPlaying = false;

        yield return new WaitForSeconds(2f);

        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupContinueGame, RestartGame, null, null);
    }

    // 배경화면
    private Sprite GetCurrentPeriodEventBGSprite(int index)
    {
        // During the Christmas period the event sprite array is indexed instead of the default
        // one.
        switch(UIManager.GetCurrentPeriodEvent())
        {
            case PeriodEvent.Christmas:
                return arraySpriteBGEventChristmas[index];

            default:
                return arraySpriteBG[index];
        }
    }
    /// <summary>
    /// Cross-fades over one second: the main image drops to half alpha while the overlay with the
    /// new sprite rises from 0.5 to full, then the main image takes the sprite at full white and
    /// the overlay is hidden.
    /// </summary>
    IEnumerator ProcessFadeBG(int tier)
    {
        float changeTime = 1f;

        ImgBG.DOFade(0.5f, changeTime);

        ImgTierChageEffectBG.gameObject.SetActive(true);
        ImgTierChageEffectBG.sprite = GetCurrentPeriodEventBGSprite(tier);
        ImgTierChageEffectBG.color = new Color(1f, 1f, 1f, 0.5f);
        ImgTierChageEffectBG.DOFade(1f, changeTime);

        yield return new WaitForSeconds(changeTime);

        ImgBG.sprite = GetCurrentPeriodEventBGSprite(tier);
        ImgBG.color = Color.white;

        ImgTierChageEffectBG.gameObject.SetActive(false);
    }

    public void SaveJewel(int incJewel)
    {
        savedJewel += incJewel;
    }

    /// <summary>
    /// Jewels paid per reached tier: 3, 4, then 5 for tiers 2 to 5, 27 over all six.
    /// </summary>
    private int GetJewelCountAboutTier(int tier)
    {
        switch (tier)
        {
            case 0:
                return 3;
            case 1:
                return 4;
            case 2:
                return 5;
            case 3:
                return 5;
            case 4:
                return 5;
            case 5:
                return 5;
        }

        // Any other tier pays nothing.
        return 0;
    }

    /// <summary>
    /// Public coroutine, so callers have to run it with StartCoroutine; the effect is removed after
    /// 1.85 s.
    /// </summary>
    public IEnumerator PlayEffectDecreaseJewel()
    {
        GameObject eff1 = Instantiate(EffDecreaseJewel, canvasScaler.transform);
        yield return new WaitForSeconds(1.85f);

        Destroy(eff1);
    }
    /// <summary>
    /// Refreshes the jewel label from savedJewel and pulses it to 1.5× and back with an InCubic
    /// ease.
    /// </summary>
    public void PlayEffectGetJewel()
    {
        UIJewel.GetComponentInChildren<Text>().text = savedJewel.ToString();

        Sequence seq = DOTween.Sequence();
        seq.Append(UIJewel.transform.DOScale(1.5f, 0.1f));
        seq.Append(UIJewel.transform.DOScale(1f, 0.1f));
        seq.SetEase(Ease.InCubic);

        seq.Play();
    }
    /// <summary>
    /// Leaves the session for the lobby and shows the banner before the final call.
    /// </summary>
    public void OnPressButtonStartCancel()
    {
            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
				MonoSingleton<AdNetworkManager>.Inst.ShowBanner ();
				
				LongClass.mInstance.post_show_inter (-1, 500, 4);

    }
}
