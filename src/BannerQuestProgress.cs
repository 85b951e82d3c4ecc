/*
 * Fills a quest banner: title and description are looked up by the quest's Cleartype, and Param1
 * is the target used in the description and as the denominator of the progress fraction.
 */
using UnityEngine.UI;

public class BannerQuestProgress : Banner
{
public Text TextTitle;
public Text TextDesc;
public Text TextProgress;
public void SetQuestIndex(QuestSheetCustomData questData, int progress)
{
MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.TextTitle);
MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.TextDesc);
this.TextTitle.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_TITLE_" + questData.Cleartype);
this.TextDesc.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_DESC_" + questData.Cleartype), questData.Param1);
this.TextProgress.text = string.Format("{0} / {1}", progress, questData.Param1);
}
}
