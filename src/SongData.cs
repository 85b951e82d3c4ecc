/*
 * Builds the song catalogue once in Awake and keeps each song's player progress in PlayerPrefs as
 * PlayerPrefsX arrays. Each TextAsset in listMusicFile becomes a Music whose index is its position
 * plus one. It is paired with the SongSheet row at the same position and stored in both dicMusic
 * (keyed by index) and listMusic (in order). Saved arrays are applied by position, so slot i
 * belongs to the song with index i + 1. SetHighestScore, SetTier, SetLock and SetPlayCount take
 * that one-based index, change one song and rewrite the whole array for their key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SongData : MonoSingleton<SongData>
{
    [SerializeField]
    private List<TextAsset> listMusicFile;
    /// <summary>
    /// dataArray must have at least as many rows as listMusicFile, because Awake reads row i for
    /// file i.
    /// </summary>
    private SongSheet songDatas;
    public SongSheet SongDatas
    {
        get
        {
            return songDatas;
        }
    }

    /// <summary>
    /// Holds the same Music instances as listMusic, so a change made through either one is seen by
    /// both.
    /// </summary>
    public Dictionary<int, Music> dicMusic = new Dictionary<int,Music>();
    private List<Music> listMusic = new List<Music>();

    private readonly string KEY_LIST_HIGHEST_SCORE = "ListHighestScore";
    private readonly string KEY_LIST_TIER = "ListTier";
    private readonly string KEY_LIST_LOCK = "ListLock";
    private readonly string KEY_LIST_PLAY_COUNT = "ListPlayCount";
    private readonly string KEY_LIST_LIKE = "ListLike";

    public override void Awake()
    {
        // The sheet is loaded before the loop because price, lock, tag and stepOpen come from it.
        songDatas = Resources.Load<SongSheet>("SongSheet");
        PeriodEvent currentEvent = UIManager.GetCurrentPeriodEvent();

        for (int i = 0; i < listMusicFile.Count; ++i)
        {
            var music = new Music();

            music.index = i + 1;
            music.musicFile = listMusicFile[i];

            music.price = songDatas.dataArray[i].Price;

            music.IsLocked = songDatas.dataArray[i].Locked == 1 ? true : false;

            music.playCount = 0;

            music.Tag = songDatas.dataArray[i].Tag;
            music.stepOpen = songDatas.dataArray[i].Stepopen;
            music.listIndex = i + 1;
            // During the Christmas event, songs 146 to 150 get listIndex values from -4 to 0. For
            // example, index 148 gets -2.
            if (currentEvent == PeriodEvent.Christmas && music.index >= 146 && music.index <= 150)
            {
                music.listIndex = music.index - 150;
            }

            // Title and composer come from keys built on the index, for example "SONG_TITLE_7" for
            // the seventh file.
            music.musicTitle = LocalizingStringManager.Inst.GetLangValue("SONG_TITLE_" + music.index);
            music.musicComposer = LocalizingStringManager.Inst.GetLangValue("SONG_COMPOSER_" + music.index);

            dicMusic.Add(music.index, music);
            listMusic.Add(music);
        }

        // Saved values are applied by position. If a saved array is shorter than listMusic, the
        // later songs keep the values set above. A saved array longer than listMusic would index
        // past its end.
        int[] listHighestScore = PlayerPrefsX.GetIntArray(KEY_LIST_HIGHEST_SCORE);
        for (int i = 0; i < listHighestScore.Length; ++i)
        {
            listMusic[i].HighestScore = listHighestScore[i];
        }

        int[] listTier = PlayerPrefsX.GetIntArray(KEY_LIST_TIER);
        for (int i = 0; i < listTier.Length; ++i)
        {
            listMusic[i].Tier = listTier[i];
        }

        // A saved lock array overrides the Locked flag taken from the sheet.
        bool[] listLock = PlayerPrefsX.GetBoolArray(KEY_LIST_LOCK);
        for (int i = 0; i < listLock.Length; ++i)
        {
            listMusic[i].IsLocked = listLock[i];
        }

        int[] listPlayCount = PlayerPrefsX.GetIntArray(KEY_LIST_PLAY_COUNT);
        for (int i = 0; i < listPlayCount.Length; ++i)
        {
            listMusic[i].playCount = listPlayCount[i];
        }

        bool[] listLike = PlayerPrefsX.GetBoolArray(KEY_LIST_LIKE);
        for (int i = 0; i < listLike.Length; ++i)
        {
            listMusic[i].IsLike = listLike[i];
        }
    }

    /// <summary>
    /// index is one-based, so index 1 writes listMusic[0]. All scores are then saved again, not
    /// only the changed one.
    /// </summary>
    public void SetHighestScore(int index, int value)
    {
        listMusic[index - 1].HighestScore = value;

        var list = new List<int>();

        foreach (var music in listMusic)
        {
            list.Add(music.HighestScore);
        }

        int[] listHighestScore = list.ToArray();
        PlayerPrefsX.SetIntArray(KEY_LIST_HIGHEST_SCORE, listHighestScore);
    }

    public void SetTier(int index, int value)
    {
        listMusic[index - 1].Tier = value;

        var list = new List<int>();

        foreach (var music in listMusic)
        {
            list.Add(music.Tier);
        }

        int[] listTier = list.ToArray();
        PlayerPrefsX.SetIntArray(KEY_LIST_TIER, listTier);
    }

    public void SetLock(int index, bool value)
    {
        listMusic[index - 1].IsLocked = value;

        var list = new List<bool>();

        foreach (var music in listMusic)
        {
            list.Add(music.IsLocked);
        }

        bool[] listLock = list.ToArray();
        PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, listLock);
    }

    public void SetPlayCount(int index, int value)
    {
        listMusic[index - 1].playCount = value;

        var list = new List<int>();

        foreach (var music in listMusic)
        {
            list.Add(music.playCount);
        }

        int[] listPlayCount = list.ToArray();
        PlayerPrefsX.SetIntArray(KEY_LIST_PLAY_COUNT, listPlayCount);
    }

    /// <summary>
    /// Takes no index: IsLike is changed directly on Music objects, and this call then saves every
    /// song's flag.
    /// </summary>
    public void SaveSongLike()
    {
        var list = new List<bool>();

        foreach (var music in listMusic)
        {
            list.Add(music.IsLike);
        }

        bool[] listLike = list.ToArray();
        PlayerPrefsX.SetBoolArray(KEY_LIST_LIKE, listLike);
    }

    /// <summary>
    /// Sums every song's highest score. Songs never played add their default of 0.
    /// </summary>
    public int GetTotalScore()
    {
        int totalScore = 0;

        for (int i = 0; i < listMusic.Count; ++i)
        {
            totalScore += listMusic[i].HighestScore;
        }

        return totalScore;
    }

    /// <summary>
    /// Unlocks every locked song whose stepOpen is 0, while songs with a nonzero stepOpen keep
    /// their lock. The full lock array is then saved.
    /// </summary>
    public void SetAllUnlockExceptStepOpen()
    {
        foreach (var music in dicMusic.Values)
        {
            if (music.IsLocked && music.stepOpen == 0)
            {
                // listMusic[index - 1] is the same object as the dictionary value, so this is the
                // same as setting music.IsLocked.
                listMusic[music.index - 1].IsLocked = false;
            }
        }

        var list = new List<bool>();
        foreach (var music in listMusic)
        {
            list.Add(music.IsLocked);
        }

        bool[] listLock = list.ToArray();
        PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, listLock);
    }
}
