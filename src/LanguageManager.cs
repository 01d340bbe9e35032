/*
 * Builds a table of localized strings from two JSON files and returns the entry for the current
 * language by numeric id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using telteNia;

public class LanguageManager : SingletonTemplate<LanguageManager>
{
    /// <summary>
    /// Maps each text id to a pair: index 0 holds the text_CH string and index 1 the text_EN
    /// string.
    /// </summary>
    private Dictionary<int, string[]> dict;

    [Serializable]
    public class Data
    {
        public int textId;
        public string text;
    }

    public IEnumerator LoadData()
    {
        // The table is built once; later calls return without reloading.
        if (this.dict == null)
        {
            this.dict = new Dictionary<int, string[]>();
            Data[] data1 = null;

            // Load Chinese
            yield return StartCoroutine(Helper.LoadFile("Config/text_CH.json", (json) =>
             {
                 data1 = JsonHelper.getJsonArray<Data>(json);
             }));

            // Load English
            yield return StartCoroutine(Helper.LoadFile("Config/text_EN.json", (json) =>
             {
                 Data[] data2 = JsonHelper.getJsonArray<Data>(json);
                 // Entries are paired by position, not by id, so both files must list the same
                 // texts in the same order. A repeated textId makes Add throw.
                 for (int i = 0; i < data1.Length; i++)
                 {
                     string[] value = new string[2];
                     value[0] = data1[i].text;
                     value[1] = data2[i].text;
                     this.dict.Add(data1[i].textId, value);
                 }
             }));
        }
    }

    public string Get(int id)
    {
        return this.dict[id][SingletonTemplate<GameManager>.Instance.LanguageIndex];
    }

    public static string SetLocalizationString(string chinese, string english)
    {
        return SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? chinese : english;
    }
}
