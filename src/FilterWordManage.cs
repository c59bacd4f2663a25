/*
 * Keeps a player-edited list of filter words, saved as the raw input text in PlayerPrefs, and
 * checks strings against it. Start sets the singleton, hides the panel, loads the saved text into
 * the input field and splits it into the static FilterWords list. ApplyInput re-splits the field
 * text and saves it again. IsVaild reads that shared list and rejects any text that contains a
 * stored word. Show reveals the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class FilterWordManage : MonoBehaviour
{
    public static FilterWordManage Instance;

    public TMP_InputField InputField;

    public const string FilterWordsKey = "FilterWords";

    bool firstShow = true;

    public void ApplyInput()
    {
        Analytics.CustomEvent("FilterWordManage");
        var FilterWordsStr = InputField.text;
        // RemoveEmptyEntries drops the empty pieces between back-to-back separators, so "a  b"
        // gives only a and b; the Sort below then leaves the list in alphabetical order.
        FilterWords = FilterWordsStr.Split(new[] { "\r\n", "\n", "\r", " ", "　" }, StringSplitOptions.RemoveEmptyEntries).OrderBy(str => str.Length).ToList();
        FilterWords.Sort();

        PlayerPrefs.SetString(FilterWordsKey, FilterWordsStr);
    }

    public static List<string> FilterWords;

    void Start()
    {
        Instance = this;
        gameObject.SetActive(false);
        var FilterWordsStr = PlayerPrefs.GetString(FilterWordsKey, string.Empty);
        InputField.text = FilterWordsStr;
        FilterWords = new List<string>();

        var words = new StringBuilder();
        for (int i = 0; i < FilterWordsStr.Length; i++)
        {
            var ch = FilterWordsStr[i];
            // Splits on the same characters as ApplyInput, so a Windows blank line adds no word.
            if (ch == '\n' || ch == '\r' || ch == ' ' || ch == '　')
            {
                if (words.Length > 0)
                {
                    FilterWords.Add(words.ToString());
                    words = new StringBuilder();
                }
            }
            else
            {
                words.Append(ch);
            }
        }
        if (words.Length > 0)
        {
            FilterWords.Add(words.ToString());
        }
    }

    public static bool IsVaild(string txt)
    {
        // Until Start or ApplyInput has filled the list it is null, and every text passes.
        if (FilterWords == null)
            return true;
        for (int i = 0; i < FilterWords.Count; i++)
        {
            if (txt.Contains(FilterWords[i].Trim()))
            {
                return false;
            }
        }
        return true;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Only the first Show switches on the children and the Image; later calls just reactivate
        // the panel.
        if (firstShow)
        {
            firstShow = false;

            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }

            GetComponent<Image>().enabled = true;
        }
    }
}
