/*
 * Pops the panel in with a scale tween from 0.4 and fills title labels with songs whose Tag is 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNewSong : Popup
{
	public Text[] TextNewSongTitles;

	public GameObject ObjMainPanel;

	private void Start()
	{
		this.ObjMainPanel.transform.DOScale(0.4f, 0.4f).From().SetEase(Ease.OutBack);
		int titleCount = 0;
		foreach (Music music in MonoSingleton<SongData>.Inst.dicMusic.Values)
		{
			if (music.Tag == 1)
			{
				MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.TextNewSongTitles[titleCount]);
				this.TextNewSongTitles[titleCount].text = music.musicTitle;
				// Stops after five titles, taken in dictionary enumeration order;
				// TextNewSongTitles needs at least as many slots as the titles filled, up to five.
				if (++titleCount == 5)
				{
					break;
				}
			}
		}
	}

	public override void OnEventClose()
	{
		base.OnEventClose();
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
	}
}
