/*
 * Moves the three filter lists (banned danmaku words, banned user names and banned levels) from
 * PlayerPrefs into the Filter table of the SQLite database opened at Start. The move runs once,
 * guarded by the DBInit preference. splitWords turns each stored string into separate keywords,
 * and each keyword is inserted through DataService.AddFilter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SQLite4Unity3d;
using SQLite;
using UnityEngine;
using UnityEngine.UI;


public class ValdaraDanmuDB : MonoBehaviour
{
    public DataService ds;
    bool isInit;
    /// <summary>
    /// Assigned only inside Start, so it stays null for any caller that runs before this
    /// component's Start.
    /// </summary>
    public static ValdaraDanmuDB Instance;
    // Start is called before the first frame update
    void Start()
    {
        ds = new DataService("valdaraDanmu.db");

        Instance = this;
        // DBInit is set to 1 only after all three lists are copied, so a later launch skips the
        // copy.
        isInit = PlayerPrefs.GetInt("DBInit", 0) == 1;
        if (!isInit)
        {
            string filterWords = PlayerPrefs.GetString("FilterWords", string.Empty);
            List<string> words=splitWords(filterWords);
            foreach(var w in words)
            {
                ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanDMCtn, Keyword = w });
            }
            PlayerPrefs.DeleteKey("FilterWords");

            filterWords = PlayerPrefs.GetString("FilterUsers", string.Empty);
            words = splitWords(filterWords);
            foreach (var w in words)
            {
                ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanUserName, Keyword = w });
            }
            PlayerPrefs.DeleteKey("FilterUsers");

            filterWords = PlayerPrefs.GetString("FilterLevels", string.Empty);
            words = splitWords(filterWords);
            foreach (var w in words)
            {
                ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanLvl, Keyword = w });
            }
            PlayerPrefs.DeleteKey("FilterLevels");

            PlayerPrefs.SetInt("DBInit", 1);

        }
    }

    /// <summary>
    /// 按换行符 空格 全角空格 拆分字符串
    /// </summary>
    /// <param name="fw"></param>
    /// <returns></returns>
    private List<string> splitWords(string fw)
    {
        List<string> result = new List<string>();

        StringBuilder sb = new StringBuilder();
        for(int i=0;i<fw.Length;++i)
        {
            char c = fw[i];
            // Runs of separators add nothing because sb is empty then; for example "a  b\n\nc"
            // yields ["a","b","c"].
            if (c == '\n' || c == ' ' || c == '　')
            {
                if (sb.Length > 0)
                {
                    // Trim also strips other whitespace such as '\r', so "a\r\nb" gives "a" and
                    // "b".
                    var s = sb.ToString().Trim();
                    if (!string.IsNullOrEmpty(s))
                        result.Add(s);
                    sb = new StringBuilder();
                }
            }
            else
                sb.Append(c);
        }

        // Keeps the last word when the input does not end with a separator.
        if (sb.Length > 0)
        {
            var s=sb.ToString().Trim();
            if (!string.IsNullOrEmpty(s))
                result.Add(s);
            sb = new StringBuilder();
        }

        return result;
    }
}

namespace SQLite4Unity3d {
    /// <summary>
    /// 过滤器模块，用来保存屏蔽的词语等信息
    /// </summary>
    public class Filter {

        /// <summary>
        /// SQLite assigns ID on insert, so new Filter objects leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public KeywordTypeEnum KeywordType { get; set; }
        public string Keyword { get; set; }
        /// <summary>
        /// Set by AddFilter as Unix time in seconds.
        /// </summary>
        public int CreateTime { get; set; }
    }
}
