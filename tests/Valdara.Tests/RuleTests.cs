/*
 * Tests game-side rules inside a running engine: how level statistics are grouped, how UITop hides
 * sibling or listed objects and shows them again, the one-time move of filter lists from
 * PlayerPrefs into the danmu database, and how stored filters judge content, user names and
 * levels. Each test builds its GameObjects first and then calls Engine.Frame once, so their
 * startup code runs before the checks.
 */
using System.IO;
using System.Linq;
using SQLite4Unity3d;
using UnityEngine;
using Xunit;

namespace Valdara.Tests
{
    public class RuleTests : EngineTest
    {
        [Fact]
        public void StatisticsGroupByTensSortedByShare()
        {
            // A fresh worker with no data must report no non-null group.
            Assert.DoesNotContain(new StatisticsWorker().Report(), g => g != null);

            var w = new StatisticsWorker();
            // Each level is grouped by its tens and carries level+1 as data, so the 30s hold 38,
            // 34 and 40, the 10s hold 13 and 16, and the single digits hold 6.
            foreach (var level in new long[] { 37, 33, 39, 12, 15, 5 }) w.AddInfo(level, level + 1);
            var report = w.Report();
            // Shares are truncated, not rounded: 3 of 6 gives 50, 2 of 6 gives 33 and 1 of 6 gives
            // 16, with the largest share first.
            Assert.Equal(new float[] { 50, 33, 16 }, report.Select(g => g.Percent));
            // Averages truncate too: 112/3 gives 37 and 29/2 gives 14.
            Assert.Equal(new long[] { 37, 14, 6 }, report.Select(g => g.AvgData));
            Assert.Equal(new[] { 3, 2, 1 }, report.Select(g => g.Count));
        }

        [Fact]
        public void UITopHidesAndRestoresInEachMode()
        {
            // 兄弟模式：只隐藏排在前面的兄弟，之前就隐藏的恢复后仍隐藏
            var s = Panels(true, null);
            Assert.Equal(new[] { false, false, true, true }, s.Item2.Select(g => g.activeSelf));
            s.Item1.ReShowUnderUI();
            // Restoring also deactivates Top itself in this mode, while B stays off.
            Assert.Equal(new[] { true, false, false, true }, s.Item2.Select(g => g.activeSelf));

            // 全部模式：隐藏所有其他兄弟
            s = Panels(false, new GameObject[0]);
            Assert.Equal(new[] { false, false, true, false }, s.Item2.Select(g => g.activeSelf));
            s.Item1.ReShowUnderUI();
            // Unlike sibling mode, Top stays active after restoring.
            Assert.Equal(new[] { true, false, true, true }, s.Item2.Select(g => g.activeSelf));

            // 列表模式：只隐藏UnderUI里的
            var other = new GameObject("Other");
            s = Panels(false, new[] { other });
            // With a list, the siblings keep their states and only the listed object is hidden.
            Assert.Equal(new[] { true, false, true, true }, s.Item2.Select(g => g.activeSelf));
            Assert.False(other.activeSelf);
            s.Item1.ReShowUnderUI();
            Assert.True(other.activeSelf);
        }

        /// <summary>
        /// A, B(已隐藏), Top(UITop), C；运行一帧让Start隐藏
        /// </summary>
        static System.Tuple<UITop, GameObject[]> Panels(bool siblingMode, GameObject[] underUI)
        {
            var parent = new GameObject("Canvas").transform;
            var gos = new[] { "A", "B", "Top", "C" }.Select(n => new GameObject(n)).ToArray();
            foreach (var g in gos) g.transform.SetParent(parent, false);
            gos[1].SetActive(false);
            var top = gos[2].AddComponent<UITop>();
            top.HideUnderUIByStart = true;
            top.SiblingIndexMode = siblingMode;
            top.UnderUI = underUI;
            Engine.Frame();
            return System.Tuple.Create(top, gos);
        }

        [Fact]
        public void FirstRunMovesPlayerPrefsFiltersIntoTheDatabaseOnce()
        {
            // The move writes into the database under StreamingAssets, so the test stops early if
            // that file is absent.
            Assert.True(File.Exists(Path.Combine(Application.dataPath, "StreamingAssets", "valdaraDanmu.db")));
            // Words split on newlines, ASCII spaces and full-width spaces, and empty pieces are
            // dropped, so this string yields 广告, 刷屏, abc and d.
            PlayerPrefs.SetString("FilterWords", "广告\n\n刷屏  abc　　d\n");
            // Full-width and ASCII spaces around a user name are stripped.
            PlayerPrefs.SetString("FilterUsers", "　坏人 \n路人");
            PlayerPrefs.SetString("FilterLevels", "3");
            new GameObject("DB").AddComponent<ValdaraDanmuDB>();
            Engine.Frame();

            var rows = ValdaraDanmuDB.Instance.ds.GetFilters().Select(f => f.KeywordType + ":" + f.Keyword);
            var expected = new[] { "BanDMCtn:广告", "BanDMCtn:刷屏", "BanDMCtn:abc", "BanDMCtn:d", "BanUserName:坏人", "BanUserName:路人", "BanLvl:3" };
            // Rows come back in the order they were moved: words, then users, then levels.
            Assert.Equal(expected, rows);
            Assert.False(PlayerPrefs.HasKey("FilterWords") || PlayerPrefs.HasKey("FilterUsers") || PlayerPrefs.HasKey("FilterLevels"));
            Assert.Equal(1, PlayerPrefs.GetInt("DBInit"));

            // Because DBInit is already 1, a second database component must ignore this new key
            // and leave the rows unchanged.
            PlayerPrefs.SetString("FilterWords", "新词");
            new GameObject("DB2").AddComponent<ValdaraDanmuDB>();
            Engine.Frame();
            Assert.Equal(expected, ValdaraDanmuDB.Instance.ds.GetFilters().Select(f => f.KeywordType + ":" + f.Keyword));
        }

        [Fact]
        public void FiltersMatchByTypeAndARepeatedUserIsNotAddedAgain()
        {
            new GameObject("DB").AddComponent<ValdaraDanmuDB>();
            Engine.Frame();
            var ds = ValdaraDanmuDB.Instance.ds;
            ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanDMCtn, Keyword = "广告" });
            ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanUserName, Keyword = "坏人" });
            ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanLvl, Keyword = "3" });

            // Content filters match by substring, and a user-name filter word does not block
            // content.
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanDMCtn, "看广告啦"));
            Assert.True(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanDMCtn, "坏人"));
            // User-name and level filters need an exact match, so 坏人甲 and 30 pass.
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanUserName, "坏人"));
            Assert.True(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanUserName, "坏人甲"));
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanLvl, "3"));
            Assert.True(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanLvl, "30"));

            // Adding a user already on the list returns false and leaves a single row.
            Assert.False(FilterTargetDanmuSetting.AddFilterUser("坏人"));
            Assert.Equal(1, ds.GetFilters(KeywordTypeEnum.BanUserName).Count(f => f.Keyword == "坏人"));
        }
    }
}
