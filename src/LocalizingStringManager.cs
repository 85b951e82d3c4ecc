/*
 * Loads the LangSheet asset from Resources on wake and keeps, for each row key, the text from the
 * column that matches the device's system language; languages without a case use the English
 * column. GetLangValue reads from that table. SetLangValue also switches Text components to the
 * Japanese font on Chinese and Japanese systems before filling them. The table is built in Awake,
 * so lookups made before this singleton wakes find it empty and return empty strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizingStringManager : MonoSingleton<LocalizingStringManager>
{

    /// <summary>
    /// Holds one language only, fixed by the system language at Awake.
    /// </summary>
    private Dictionary<string, string> dicStringByKey = new Dictionary<string, string>();

    public Font FontDefault;
    public Font FontJapanese;

    public LocalizingStringManager() { }

    public override void Awake()
    {
        base.Awake();

        LangSheet langSheet = Resources.Load<LangSheet>("LangSheet");

        for (int i = 0; i < langSheet.dataArray.Length; i++)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    // Uses indexer assignment, so a key repeated in the sheet keeps its last row
                    // instead of throwing.
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Kr;
                    break;
                case SystemLanguage.Indonesian:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Id;
                    break;
                case SystemLanguage.Portuguese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Pt;
                    break;
                case SystemLanguage.Japanese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Jp;
                    break;
                case SystemLanguage.Russian:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Ru;
                    break;
                case SystemLanguage.Spanish:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Es;
                    break;
                case SystemLanguage.Thai:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Th;
                    break;
                case SystemLanguage.Turkish:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Tr;
                    break;
                case SystemLanguage.Vietnamese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Vn;
                    break;
                case SystemLanguage.ChineseTraditional:
                // Generic Chinese shares the traditional column.
                case SystemLanguage.Chinese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Zhtw;
                    break;
                case SystemLanguage.ChineseSimplified:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Zhcn;
                    break;
                default:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].En;
                    break;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    public string GetLangValue(string key)
    {
        // A missing key is logged and yields an empty string, so a Text shows blank rather than
        // the key.
        if (dicStringByKey.ContainsKey(key))
            return dicStringByKey[key];

        Debug.Log("key is null : " + key);
        return string.Empty;
    }

    public void SetLangValue(Text text, string key)
    {
        // SetFont runs on every call, so the text's font follows the system language each time it
        // is filled.
        SetFont(text);
        text.text = GetLangValue(key);
    }

    public void SetFont(Text text)
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
            case SystemLanguage.Japanese:
                // Other languages, Korean included, leave the Text's current font as it is.
                text.font = FontJapanese;
                break;
            default:
                break;
        }
    }
}
