/*
 * Builds the scrolling song list for either the Music tab or the Like tab. The Music tab is built
 * once in Start, sorted by listIndex, with a trailing "new" item. The Like tab is destroyed and
 * rebuilt whenever it is created, and its objects are tracked in objLists. The static
 * likeMusicDirtyChanged flag makes OnEnable refresh the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class UIListMusic : MonoBehaviour
{
	public GameObject prefabItemListMusic;
	public GameObject prefabItemListMusicNew;
	public GameObject prefabItemListMusicLike;
	public RectTransform content;

	public UILobby.TabMenu tabMenu = UILobby.TabMenu.Music;

	List<GameObject> objLists = new List<GameObject>();

	/// <summary>
	/// This flag is static, so it is shared by every list. The first list that refreshes clears it,
	/// and another list enabled afterwards will not refresh.
	/// </summary>
	public static bool likeMusicDirtyChanged;

	void Start()
	{
		if (tabMenu == UILobby.TabMenu.Music)
		{
			CreateMusicList();
		}
		else if( tabMenu == UILobby.TabMenu.Like )
		{
			CreateLikeList();
		}

		
	}

	void CreateMusicList()
	{
		int musicCount = MonoSingleton<SongData>.Inst.dicMusic.Count;
		var sortedLists = MonoSingleton<SongData>.Inst.dicMusic.OrderBy(i => i.Value.listIndex).ToList();

		foreach (var music in sortedLists)
		{
			GameObject go = Instantiate(prefabItemListMusic, content);
			go.GetComponent<ItemListMusic>().SetData(music.Value.index, tabMenu);
		}

		Instantiate(prefabItemListMusicNew, content);

		// Each row is 152 units tall. For example, 10 songs gives (10 + 2) * 152 = 1824.
		content.sizeDelta = new Vector2(0, (musicCount + 2) * 152f);
	}

	void CreateLikeList()
	{
		// 좋아요 곡은 리스트 재생성
		for (int i = 0; i < objLists.Count; i++)
			Destroy(objLists[i]);
		objLists.Clear();

		int musicCount = 0;
		foreach (var music in MonoSingleton<SongData>.Inst.dicMusic.Values)
		{
			if (music.IsLike)
			{
				GameObject go = Instantiate(prefabItemListMusic, content);
				go.GetComponent<ItemListMusic>().SetData(music.index, tabMenu);
				musicCount++;

				objLists.Add(go);
			}
		}

		// The footer item also goes into objLists, so the next rebuild destroys it as well.
		objLists.Add( Instantiate(prefabItemListMusicLike, content) );

		// For example, 3 liked songs gives (3 + 1) * 152 = 608.
		content.sizeDelta = new Vector2(0, (musicCount + 1) * 152f);
	}

	private void OnEnable()
	{
		if (!likeMusicDirtyChanged)
			return;
		Refresh();
	}

	public void Refresh()
	{
		if (tabMenu == UILobby.TabMenu.Music)
		{
			foreach (var item in content.GetComponentsInChildren<ItemListMusic>())
			{
				// The Music tab rebinds its existing items in place. The Like tab is rebuilt
				// because the set of liked songs can change.
				item.SetData(item.Index, tabMenu);
			}
		}
		else if (tabMenu == UILobby.TabMenu.Like)
		{
			CreateLikeList();
		}

		likeMusicDirtyChanged = false;
	}
}
