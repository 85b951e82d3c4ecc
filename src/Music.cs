/*
 * Holds one song's catalogue data (file, localized title and composer, price, tag, unlock step,
 * list position) together with the player's progress (highest score, tier, lock, like flag, play
 * count), which SongData fills in and saves.
 */
using UnityEngine;

public class Music
{
	public enum MusicLockType
	{
		Free,
		AD,
		Jewel,
		Star,
		Crown,
	}

	public int index;
	public TextAsset musicFile;
	public string musicTitle;
	public string musicComposer;
	public int Tag;
	private int highestScore;

	public int HighestScore
	{
		get
		{
			return highestScore;
		}
		set
		{
			highestScore = value;
		}
	}

	/// <summary>
	/// Stays -1 unless SongData applies a saved tier array long enough to reach this song.
	/// </summary>
	private int tier = -1;

	public int Tier
	{
		get
		{
			return tier;
		}
		set
		{
			tier = value;
		}
	}

	public int price;
	private bool isLocked;

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
		set
		{
			isLocked = value;
		}
	}

	private bool isLike;

	public bool IsLike
	{
		get
		{
			return isLike;
		}
		set
		{
			isLike = value;
		}
	}

	private MusicLockType lockType;

	public MusicLockType LockType
	{
		get
		{
			return lockType;
		}
		set
		{
			lockType = value;
		}
	}

	public int playCount;
	public int stepOpen;
	public int listIndex;

}
