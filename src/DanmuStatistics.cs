/*
 * Keeps running statistics on incoming chat: UpdateStatistics counts each message and the level of
 * each new sender, and HotWordCollect tallies characters by position. Update works only while the
 * panel is on. It shows messages per sender whenever new data has come in. Once a second it shows
 * the first level groups reported by StatisticsWorker and a hot word built from the most frequent
 * character at each of the first five positions. Character counts are cleared every 10 s, while
 * Reset clears the sender and level data.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DanMuStatistics : MonoBehaviour
{
    public static DanMuStatistics Instance;
    public TextMeshProUGUI DanmuAVGLevel;
    public TextMeshProUGUI UserSendFrequence;

    public TextMeshProUGUI HotWord;

    /// <summary>
    /// 意味：是否执行统计任务
    /// </summary>
    public static bool NeedCollectHotWord = true;

    /// <summary>
    /// Distinct sender ids; a sender's level enters levelStatistics only on their first message.
    /// </summary>
    readonly HashSet<int> userIDs = new HashSet<int>();
    /// <summary>
    /// One count table per character position, 0 to 4; filled by init and replaced every 10 s.
    /// </summary>
    readonly Dictionary<char, int>[] charCountDicts = new Dictionary<char, int>[5];

    bool isInit;
    bool isOn;
    StatisticsWorker levelStatistics;
    float showHotWordTime;

    float resetHotWordTime;

    bool needUpdateUI;

    long danmuTotalLevel;
    long danmuTotalCount;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        isOn = OnOffSwitchSetting.GetInstance("AnalysisOnOff").IsOn;
        gameObject.SetActive(isOn);
        init();

    }

    /// <summary>
    /// Runs once, from Start or from OnOffSwitch if that is called first; isInit prevents a second
    /// run.
    /// </summary>
    void init()
    {
        DanmuAVGLevel.text = "0";

        showHotWordTime = Time.realtimeSinceStartup;
        resetHotWordTime = Time.realtimeSinceStartup;

        for (int i = 0; i < charCountDicts.Length; i++)
        {
            charCountDicts[i] = new Dictionary<char, int>();
        }

        levelStatistics = new StatisticsWorker();

        isInit = true;
    }

    public void OnOffSwitch(bool isOn)
    {
        gameObject.SetActive(isOn);
        this.isOn = isOn;
        if (!isInit)
        {
            init();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isOn)
        {
            return;
        }
        if (needUpdateUI)
        {
            needUpdateUI = false;

            // For example, 30 messages from 12 senders show "2.500".
            UserSendFrequence.text = (1f * danmuTotalCount / userIDs.Count).ToString("F3");
        }

        if (Time.realtimeSinceStartup - showHotWordTime > 1)
        {
            showHotWordTime = Time.realtimeSinceStartup;

            var group = levelStatistics.Report();

            StringBuilder stb = new StringBuilder();
            // Shows at most four groups, indexes 0 to 3, and skips null entries.
            for (int i = 0; i < group.Length; i++)
            {
                var g = group[i];
                if (g != null)
                {
                    stb.Append("<nobr>" + g.AvgData + "级" + g.Percent + "%</nobr> ");
                }
                if (i > 2)
                {
                    break;
                }
            }

            DanmuAVGLevel.text = stb.ToString();


            StringBuilder hotStb = new StringBuilder();
            for (int i = 0; i < 5; i++)
            {
                var cDict = charCountDicts[i];

                if (cDict.Count == 0)
                {
                    continue;
                }
                // On a tie the character met first is kept; '*' never shows, since an empty table
                // is skipped and every count starts at 1.
                char maxChar = '*';
                int maxCount = 0;
                foreach (var item in cDict.ToArray())
                {
                    if (item.Value > maxCount)
                    {
                        maxCount = item.Value;
                        maxChar = item.Key;
                    }
                }
                hotStb.Append(maxChar);
            }
            HotWord.SetText(hotStb);
        }
        // Drops all counts, so the hot word reflects at most the last 10 s of chat.
        if (Time.realtimeSinceStartup - resetHotWordTime > 10)
        {
            resetHotWordTime = Time.realtimeSinceStartup;
            for (int i = 0; i < charCountDicts.Length; i++)
            {
                charCountDicts[i] = new Dictionary<char, int>();
            }
        }
    }

    /// <summary>
    /// 弹幕监听服务里面的线程收到弹幕后会发来该消息
    /// </summary>
    public void UpdateStatistics(int uid, long level)
    {
        if (!isOn)
        {
            return;
        }
        if (!userIDs.Contains(uid))
        {
            userIDs.Add(uid);

            levelStatistics.AddInfo(level, level);
        }

        danmuTotalCount++;
        danmuTotalLevel += level;

        needUpdateUI = true;
    }

    /// <summary>
    /// 重置数据
    /// </summary>
    public void Reset()
    {
        // Leaves the hot-word counts to the 10 s clear in Update.
        danmuTotalCount = 0;
        danmuTotalLevel = 0;
        userIDs.Clear();
        levelStatistics = new StatisticsWorker();
    }



    /// <summary>
    /// 只统计前5位字符
    /// </summary>
    public void HotWordCollect(string word)
    {
        // For example, "abcdefg" adds one count each for a, b, c, d and e at positions 0 to 4 and
        // ignores the rest.
        for (int i = 0; i < word.Length; i++)
        {
            if (i >= 5)
            {
                return;
            }

            var cDict = charCountDicts[i];
            var curChar = word[i];
            if (cDict.ContainsKey(curChar))
            {
                cDict[curChar]++;
            }
            else
            {
                cDict[curChar] = 1;
            }

        }
    }

}
