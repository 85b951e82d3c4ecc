/*
 * Turns a song's JSON chart into timed tiles for play. ParseTheSong reads two comma-separated
 * values each from the header's bpm and PPQ, then walks each track's notes. A key ending in "0"
 * opens a tile, the notes up to the next such key become that tile's sounds, and keys ending in
 * "-1" mark tier-upgrade times. Tiles go into dicChord keyed by start time. During play,
 * GetChords, GetUpgradePointOfTier and IsEndOfSong map an integer step order onto song time,
 * wrapping every durationOfSong. In test-tool mode, OnValueChanged parses a chart named in the
 * input field and reports to the feedback text instead of loading the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class SongParser : MonoSingleton<SongParser>
{
    public bool isTestTool;

    public InputField inputField;
    public Text feedback;

    public int bpm;
    public int bpmIncrementPerLoop;
    public int rushBPM;
    public int rushBPMIncrementPerLoop;
    public double durationOfSong;
    public int loop;
    /// <summary>
    /// Keys are start times rounded to three decimals, so the rounded lookup times in GetChords can
    /// match them exactly.
    /// </summary>
    private Dictionary<double, List<Chord>> dicChord = new Dictionary<double, List<Chord>>();
    public List<double> listUpgradePointOfTier = new List<double>();

    /// <summary>
    /// One step order covers this much time. With 0.25, order 8 is time 2.0.
    /// </summary>
    public float singleKeyDuration = 0.25f;

    public List<int> listScoreByEachTier = new List<int>();

    public Music curMusic;

    /// <summary>
    /// Rows taken by the most recent tile. ParseTheSong never clears it, so the first tile of a new
    /// chart also avoids the last rows of the previous one.
    /// </summary>
    List<int> listPrevRow = new List<int>();

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (isTestTool)
        {
            OnValueChanged();
        }
    }

    public void OnValueChanged()
    {
        // Charts are not reparsed while a game is running.
        if (GameManager.Inst.isPlaying)
        {
            return;
        }

        JSONNode midi = null;

        // Reads straight from the project's Resources folder on disk with System.IO, using the
        // input field text plus ".txt".
        if (inputField && File.Exists(Path.Combine(Application.dataPath, "Resources", inputField.text + ".txt")))
        {
            midi = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", inputField.text + ".txt")));
        }

        if (midi == null)
        {
            if (feedback)
            {
                feedback.text = "파일이 없어요.";
            }
            return;
        }
        if (feedback)
        {
            feedback.text = "굿!";
        }

        ParseTheSong(midi);
    }

    public void ParseTheSong(TextAsset textAsset, Music music)
    {
        // curMusic is set before parsing, because parsing may load the game scene.
        curMusic = music;
        ParseTheSong(JSON.Parse(textAsset.text));
    }

    public void ParseTheSong(JSONNode jsonData)
    {
        // Clears the previous chart so that tiles, markers and tier scores do not build up across
        // songs.
        dicChord.Clear();
        listUpgradePointOfTier.Clear();
        listScoreByEachTier.Clear();

        string strBPM = (string)jsonData["header"]["bpm"];
        // bpm and PPQ must each contain a comma, or index 1 is out of range. A value that fails to
        // parse leaves its field at 0. For example, bpm "120,180" gives bpm 120 and rushBPM 180.
        string[] arrayBPM = strBPM.Split(',');
        string strPPQ = (string)jsonData["header"]["PPQ"];
        string[] arrayPPQ = strPPQ.Split(',');

        int.TryParse(arrayBPM[0], out bpm);
        int.TryParse(arrayPPQ[0], out bpmIncrementPerLoop);
        int.TryParse(arrayBPM[1], out rushBPM);
        int.TryParse(arrayPPQ[1], out rushBPMIncrementPerLoop);

        foreach (var item in jsonData["tracks"])
        {
            JSONNode track = (JSONNode)item;
            // Tracks with no positive duration are skipped. If several qualify, the last one sets
            // durationOfSong.
            if (track["duration"].AsFloat > 0)
            {
                // Adds five steps of 0.25 to the track length: 30.0 becomes 31.25.
                durationOfSong = RoundNumber(track["duration"].AsFloat + (singleKeyDuration * 5)); // 깔끔하게 제일 마지막 노트가 닿지못하는 최종 마디에서 단숨에 가도록 하려면 5.

                List<Note> listNote = new List<Note>();

                foreach (var noteItem in track["notes"])
                {
                    JSONNode note = (JSONNode)noteItem;

                    Note addNote = new Note();
                    addNote.SetData((string)note["name"], RoundNumber(note["time"].AsDouble), RoundNumber(note["duration"].AsDouble));
                    listNote.Add(addNote);
                }

                int score = 0;

                double tempUpgradePoint = -1.0f;

                for (int i = 0; i < listNote.Count; ++i)
                {
                    // 0점 지점 다음부터
                    if (listNote[i].Key.EndsWith("0"))
                    {
                        List<Note> listTileNote = new List<Note>();

                        int pointer = i;

                        // Gathers every note after the tile start until the next key ending in "0"
                        // or the end of the list.
                        while ((pointer + 1) < listNote.Count
                            && !listNote[pointer + 1].Key.EndsWith("0")//다음 마디 시작 만나면 정지
                            )
                        {
                            // Upgrade markers are recorded and left out of the tile's sounds.
                            if (listNote[pointer + 1].Key.EndsWith("-1"))//티어 상향 타이밍
                            {
                                tempUpgradePoint = listNote[pointer + 1].Time;
                                listUpgradePointOfTier.Add(listNote[pointer + 1].Time);
                                pointer++;
                            }
                            else//음표 만나
                            {
                                Note note = new Note();
                                note.SetData(listNote[pointer + 1].Key, listNote[pointer + 1].Time, listNote[pointer + 1].Duration);
                                listTileNote.Add(note);
                                pointer++;
                            }
                        }

                        // The length in steps is truncated: a duration of 0.75 gives 3, and 0.6
                        // gives 2.4, which becomes 2.
                        int sizeOfTile = (int)RoundNumber(listNote[i].Duration / singleKeyDuration);
                        // D0 and F0 tiles are split into two tiles in opposite rows.
                        bool isDoubleTile = (listNote[i].Key == ("D0")) || (listNote[i].Key == ("F0"));
                        int randomRow = GetRandomRow(isDoubleTile);

                        if (isDoubleTile)
                        {
                            List<Note> firstNote = new List<Note>();
                            List<Note> secondNote = new List<Note>();

                            for (int k = 0; k < listTileNote.Count; ++k)
                            {
                                // Each sound goes to one half at random, so either half may end up
                                // empty.
                                if (Random.Range(0, 2) == 0)
                                {
                                    firstNote.Add(listTileNote[k]);
                                }
                                else
                                {
                                    secondNote.Add(listTileNote[k]);
                                }
                            }

                            AddChordData(firstNote, listNote[i].Time, sizeOfTile, randomRow, ref score);
                            // The second half sits two rows away: row 3 pairs with row 1.
                            AddChordData(secondNote, listNote[i].Time, sizeOfTile, (randomRow + 2) % 4, ref score);
                        }
                        else
                        {
                            AddChordData(listTileNote, listNote[i].Time, sizeOfTile, randomRow, ref score);
                        }

                        // The running score, including this tile, becomes a tier threshold only
                        // when the latest marker time equals this tile's start.
                        if (listNote[i].Time == tempUpgradePoint)
                        {
                            listScoreByEachTier.Add(score);
                        }

                        // Jumps past the notes already consumed. The loop's ++i then lands on the
                        // next key ending in "0".
                        i = pointer;
                    }
                }
            }
        }

        // Three tier scores are expected, and the lines below need at least three.
        if (isTestTool && feedback && listScoreByEachTier.Count != 3)
        {
            feedback.text = "티어를 확인해주세요.";
        }
        // Adds three more thresholds from the first three. For example, [10, 25, 40] gains 50, 80
        // and 120.
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[0]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2] + listScoreByEachTier[2]);

        if (!isTestTool)
        {
			// Outside the test tool, a finished parse leads straight into the game scene.
			SceneControlManager.Inst.LoadScene(SceneType.Game, SceneChangeEffect.Loading);
        }
    }

    void AddChordData(List<Note> notes, double key, int sizeOfTile, int row, ref int score)
    {
        // A tile adds 2 × size − 1 points, so a 3-step tile scores 5.
        score += sizeOfTile * 2 - 1;

        Chord chordData = new Chord();
        chordData.SetData(notes, sizeOfTile, row);
        // Tiles with the same start time, such as both halves of a double tile, share one list.
        if (dicChord.ContainsKey(key))
        {
            dicChord[key].Add(chordData);
        }
        else
        {
            dicChord.Add(key, new List<Chord> { chordData });
        }
    }

    /// <summary>
    /// Picks a row unused by the previous tile. A double tile also drops each used row's opposite.
    /// The pool never empties: for example, a previous row of 1 leaves {0, 2} for a double tile.
    /// </summary>
    int GetRandomRow(bool isDoubleTile)
    {
        List<int> remainRow = new List<int>() { 0, 1, 2, 3 };

        foreach (var prevRow in listPrevRow)
		{
			remainRow.Remove(prevRow);

			if (isDoubleTile)
			{
				remainRow.Remove((prevRow + 2) % 4);
			}
        }

       int exceptPreRow = remainRow[Random.Range(0, remainRow.Count)];

		listPrevRow.Clear();
        listPrevRow.Add(exceptPreRow);

        if (isDoubleTile)
        {
            listPrevRow.Add((exceptPreRow + 2) % 4);
        }

        return exceptPreRow;
    }

    /// <summary>
    /// Returns true on the first call whose order falls in a new pass of the song. With a duration
    /// of 31.25, order 125 gives loop 1.
    /// </summary>
    public bool IsEndOfSong(int order)
    {
        int prev = loop;
        loop = (int)((order * singleKeyDuration) / durationOfSong);

        if (prev != loop)
        {
            return true;
        }
        return false;
    }

    public List<Chord> GetChords(int order)
    {
        // Wraps the order into the song. Order 130 gives 32.5 % 31.25 = 1.25.
        double singleTime = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (dicChord.ContainsKey(singleTime))
        {
            return dicChord[singleTime];
        }
        return null;
    }

    public bool GetUpgradePointOfTier(int order)
    {
        // Uses the same wrapped, rounded time as GetChords, so markers match chord times.
        double singleTime = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (listUpgradePointOfTier.Contains(singleTime))
        {
            return true;
        }
        return false;
    }

    public void ResetData()
    {
        // Restarts the pass count so that IsEndOfSong begins again from 0.
        loop = 0;
    }

    double RoundNumber(double num)
    {
        // Three decimals make times computed from orders equal to the stored chart times.
        return System.Math.Round(num, 3);
    }
}
