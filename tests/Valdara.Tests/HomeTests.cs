/*
 * Drives the home scene as a player would: scene 0 is loaded against Stub data, then clicks, drags
 * and key presses go through Engine, and the hierarchy is read back by path. The helpers build on
 * one another: Home boots the scene and waits for covers, Directory opens the category panel, and
 * OpenShooting picks the first category and waits for its cards. Card and Size turn UI state into
 * strings, so most assertions compare whole lists of card texts or texture sizes. A [n] suffix in
 * a path picks among same-named siblings, as Room[0] to Room[3] are used.
 */
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valdara.Api;
using Valdara.Api.Entity;
using Xunit;

namespace Valdara.Tests
{
    /// <summary>
    /// 首页和浏览，像Player那样启动：场景0，再点击、拖动、按键
    /// </summary>
    public class HomeTests : EngineTest
    {
        const string Content = "/Canvas/Home/Content/";
        const string Grid = "/Canvas/Rooms/RoomScroll/Grid";

        /// <summary>
        /// Thin wrappers over Engine.Find. GetComponent on a missing path throws, so a wrong path
        /// fails the test at once.
        /// </summary>
        static GameObject Go(string path) { return Engine.Find(path); }
        static T Get<T>(string path) { return Engine.Find(path).GetComponent<T>(); }
        /// <summary>
        /// Texture size as WIDTHxHEIGHT, or empty while no texture is set. The waits below treat
        /// empty as not loaded yet.
        /// </summary>
        static string Size(RawImage img) { return img.texture == null ? "" : img.texture.width + "x" + img.texture.height; }
        static string Size(string path) { return Size(Get<RawImage>(path)); }
        /// <summary>
        /// A card's cover is the Img of its image manager, not a RawImage on the card itself.
        /// </summary>
        static RawImage Cover(Transform card) { return card.GetComponent<RoomItemUI>().imgManage.Img; }
        /// <summary>卡片的文字，空格隔开</summary>
        static string Card(Transform card) { return string.Join(" ", card.GetComponent<RoomItemUI>().Texts.Select(t => t.text)); }
        /// <summary>一排分类/标签：名字和字体</summary>
        static string Items(string path)
        {
            // Reads a CategoryItemUI from every child of the row, so each child must carry one.
            // Font style is how selection shows: in later assertions the current item is Underline
            // and the others are Normal.
            return string.Join(",", Go(path).transform.Cast<Transform>().Select(t => t.GetComponent<CategoryItemUI>()).Select(i => i.CategoryName + " " + i.Name.fontStyle));
        }

        /// <summary>
        /// 启动场景0，等热门房间的封面都到了
        /// </summary>
        static void Home()
        {
            Stub.Ensure();
            Scenes.Register();
            Engine.LoadScene(0);
            // Room[2] is waited on because Room[3] never gets a cover. The hot-room test reads
            // Room[0] and Room[1] right after and relies on their covers having arrived by then.
            Assert.True(Engine.RunUntil(() => Size(Content + "Hot/Room[2]/Cover") != ""));
        }

        /// <summary>
        /// 打开分类面板，等热门游戏和颜值两组列出分类
        /// </summary>
        static CategoryTagUI[] Directory()
        {
            Engine.Click(Go(Content + "CategoryButton"));
            var tags = Go("/Canvas/Categories/List").GetComponentsInChildren<CategoryTagUI>();
            // Of the ten groups, only index 0 (hot games) and index 6 (beauty) hold one category
            // each. A total of 2 children therefore means both lists have been filled.
            Assert.True(Engine.RunUntil(() => tags[0].itemRoot.childCount + tags[6].itemRoot.childCount == 2));
            return tags;
        }

        /// <summary>
        /// 打开射击分类，等三张卡片的封面
        /// </summary>
        static Transform OpenShooting()
        {
            Directory();
            // The first item of the first tag is the shooting category, which the grid waits below
            // rely on.
            Engine.Click(Go("/Canvas/Categories/List/CategoryTag(Clone)/Items/CategoryItem(Clone)"));
            var grid = Go(Grid).transform;
            // Cards appear before their covers, so both the count and every texture are awaited.
            Assert.True(Engine.RunUntil(() => grid.childCount == 3 && grid.Cast<Transform>().All(c => Cover(c).texture != null)));
            return grid;
        }

        [Fact]
        public void HotRoomsShowInListOrder()
        {
            Home();
            var rooms = Enumerable.Range(0, 4).Select(i => Go(Content + "Hot/Room[" + i + "]").transform).ToArray();
            // Room[3] has no data: its three empty texts join to two spaces.
            Assert.Equal(new[] { "100 主播甲 测试房间", "90 主播乙 第二个房间", "80 主播丙 没有配置", "  " }, rooms.Select(Card));
            // Covers keep their source size, 320x180 or 255x400, and the empty card has none.
            Assert.Equal(new[] { "320x180", "320x180", "255x400", "" }, rooms.Select(r => Size(Cover(r))));
        }

        [Fact]
        public void BeautySectionsShowTheirRooms()
        {
            Home();
            var roots = Get<MainYanZhiUI>(Content + "YanZhi").CategoryTransformRoots;
            // One tile from each beauty section, plus the second tile of the first section, in
            // that order.
            var tiles = roots.Select(r => r.GetChild(0)).Append(roots[0].GetChild(1)).ToArray();
            Assert.True(Engine.RunUntil(() => tiles.All(t => Cover(t).texture != null)));
            Assert.Equal(new[] { "100 主播甲 测试房间 杭州", "80 主播丙 没有配置 武汉", "70 主播丁 聊天房间 广州", "100 主播甲 测试房间 杭州", "90 主播乙 第二个房间 成都", "80 主播丙 没有配置 武汉", "90 主播乙 第二个房间 成都" },
                tiles.Select(Card));
            Assert.Equal(new[] { "320x180", "255x400", "255x400", "320x180", "320x180", "255x400", "320x180" }, tiles.Select(t => Size(Cover(t))));
            // The second tile of section 1 is empty; with the city text there are four texts,
            // which give three spaces.
            Assert.Equal("   ", Card(roots[1].GetChild(1)));
        }

        [Fact]
        public void BeautySectionHidesOnAnApiError()
        {
            // Setting the yanzhi error flag to 1 in the stub data makes the beauty request fail.
            // The section is then deactivated instead of being shown empty.
            Stub.Use(System.IO.File.ReadAllText("data.json").Replace("\"yanzhi\": { \"error\": 0", "\"yanzhi\": { \"error\": 1"));
            Scenes.Register();
            Engine.LoadScene(0);
            Assert.True(Engine.RunUntil(() => !Go(Content + "YanZhi").activeSelf));
        }

        [Fact]
        public void CarouselPagesMoveOnDragAndATapOpensTheRoom()
        {
            Home();
            var pages = Enumerable.Range(0, 3).Select(i => Go(Content + "Carousel/Strip/Page[" + i + "]")).ToArray();
            var items = Enumerable.Range(0, 3).Select(i => Content + "StaticBatch/Item[" + i + "]").ToArray();
            // Carousel setup is finished once the last page has the batchImgReady tag and the
            // third batch item has a texture.
            Assert.True(Engine.RunUntil(() => pages[2].CompareTag("batchImgReady") && Size(items[2]) != ""));
            // Pages sit 540 apart, as wide as their 540x210 images, and each carries a room id
            // from the data.
            Assert.Equal(new[] { "0 2001 540x210", "540 2002 540x210", "1080 2004 540x210" },
                pages.Select(p => ((RectTransform)p.transform).anchoredPosition.x + " " + p.GetComponent<RollImage>().RoomId + " " + Size(p.GetComponent<RawImage>())));
            Assert.All(items, i => Assert.Equal("540x210", Size(i)));

            var dots = Go(Content + "Carousel/Dots").GetComponentsInChildren<Image>();
            // A 300-unit drag to the left moves to page 1. The strip settles at -810, dot 1 turns
            // red and dot 0 turns back to white.
            Engine.Drag(pages[0], -300, 0);
            Assert.True(Engine.RunUntil(() => dots[1].color == Color.red, 2));
            Assert.Equal(-810, pages[0].transform.parent.position.x, 1);
            Assert.Equal(Color.white, dots[0].color);

            // RoomId is cleared first, so the later equality proves that the tap set it.
            RoomInfoManage.RoomId = 0;
            Engine.Click(pages[1]);
            Assert.Equal("Room", SceneManager.GetActiveScene().name);
            Assert.Equal(2002, RoomInfoManage.RoomId);
        }

        [Fact]
        public void PullToRefreshFetchesEveryPageAgain()
        {
            Home();
            var hot = Get<TextMeshProUGUI>(Content + "Hot/Room/Text");
            var yanZhi = Get<TextMeshProUGUI>(Content + "YanZhi/Group/Room/Text");
            var page = Get<RawImage>(Content + "Carousel/Strip/Page");
            var item = Get<RawImage>(Content + "StaticBatch/Item");
            Assert.True(Engine.RunUntil(() => yanZhi.text != "" && page.texture != null && item.texture != null));
            // Clearing texts and textures lets the wait below tell whether the pull really
            // refreshed every section, rather than showing what was left from the first load.
            hot.text = yanZhi.text = "";
            page.texture = item.texture = null;

            // Dragging the content down by 200 is the pull-to-refresh gesture.
            Engine.Drag(Go("/Canvas/Home/Content"), 0, -200);
            Assert.True(Engine.RunUntil(() => hot.text == "100" && yanZhi.text == "100" && page.texture != null && item.texture != null));
        }

        [Fact]
        public void DirectoryListsTenGroupsAndTheirCategories()
        {
            Home();
            var tags = Directory();
            // Groups come in fixed order, each as title:items; only the two groups with data list
            // a name and url.
            Assert.Equal("热门游戏:射击 /directory/game/sj,电脑游戏:,王者荣耀:,客厅游戏:,手机游戏:,娱乐:,颜值:颜值 /directory/game/yz,科技:,文娱课堂:,正能量:",
                string.Join(",", tags.Select(t => t.title.text + ":" + string.Join(" ", t.itemRoot.GetComponentsInChildren<CategoryItemUI>().Select(i => i.Name.text + " " + i.url)))));
        }

        [Fact]
        public void OpeningACategoryFillsGridTagsAndHistory()
        {
            // A history row written before boot makes the rooms grid load that category at start;
            // it has one card, which is awaited next.
            new DataService("valdaraDanmu.db")._connection.Insert(new HistoryCategory { Name = "颜值", Url = "/directory/game/yz", Time = 200 });
            Home();
            Assert.True(Engine.RunUntil(() => Go(Grid).transform.childCount == 1));
            var grid = OpenShooting();
            Assert.Equal(new[] { "100 主播甲 测试房间", "90 主播乙 第二个房间", "80 主播丙 没有配置" }, grid.Cast<Transform>().Select(Card));
            Assert.Equal(new[] { "320x180", "320x180", "255x400" }, grid.Cast<Transform>().Select(c => Size(Cover(c))));
            Assert.All(grid.Cast<Transform>(), c => Assert.Equal("RoomCard(Clone)", c.name));
            Assert.Equal(57, Go("/Canvas/Rooms/Pool").transform.childCount);
            // Tags of the opened category: the first (all) is selected.
            Assert.Equal("全部 Underline,单排 Normal", Items("/Canvas/Rooms/Tags"));
            // Opening shooting put it at the front of history, selected, ahead of the older beauty
            // entry.
            Assert.Equal("射击 Underline,颜值 Normal", Items("/Canvas/Rooms/History"));
            // The entry is also stored in the database, not only shown.
            Assert.Contains("射击 /directory/game/sj", ValdaraDanmuDB.Instance.ds.GetHistoryCategorys().Select(c => c.Name + " " + c.Url));
        }

        [Fact]
        public void HistoryLoadsTheNewestAndAClickMovesItUp()
        {
            var ds = new DataService("valdaraDanmu.db");
            ds._connection.Insert(new HistoryCategory { Name = "射击", Url = "/directory/game/sj", Time = 100 });
            // Time orders history; 200 is the newer entry, so beauty is listed first and its
            // single card is loaded at boot.
            ds._connection.Insert(new HistoryCategory { Name = "颜值", Url = "/directory/game/yz", Time = 200 });
            Home();
            var grid = Go(Grid).transform;
            Assert.Equal("颜值 Underline,射击 Normal", Items("/Canvas/Rooms/History"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 1 && Card(grid.GetChild(0)) == "70 主播丁 聊天房间"));

            // Clicking the second entry moves it to the front and reloads the grid with its three
            // cards.
            Engine.Click(Go("/Canvas/Rooms/History/CategoryItem(Clone)[1]"));
            Assert.Equal("射击 Underline,颜值 Normal", Items("/Canvas/Rooms/History"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 3));
            var first = ds.GetHistoryCategorys().First();
            Assert.Equal("射击", first.Name);
            // The click rewrote the entry's Time to a value above the previous newest, which is
            // why it now sorts first.
            Assert.True(first.Time > 200);
        }

        [Fact]
        public void TagShowsItsRoomsAndACategoryPageLoadsByDataHref()
        {
            Home();
            var grid = OpenShooting();
            // Tag [1] narrows the grid to one card; the first tag (all) brings back all three in
            // their original order.
            Engine.Click(Go("/Canvas/Rooms/Tags/CategoryItem(Clone)[1]"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 1));
            Assert.Equal("90 主播乙 第二个房间", Card(grid.GetChild(0)));
            Assert.Equal("全部 Normal,单排 Underline", Items("/Canvas/Rooms/Tags"));
            Engine.Click(Go("/Canvas/Rooms/Tags/CategoryItem(Clone)"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 3 && Card(grid.GetChild(1)) == "90 主播乙 第二个房间"));

            var loader = grid.GetComponent<WebPageLoader>();
            // Loading a category page by URL replaces both the grid and the tag row. The beauty
            // page has a single tag pointing at itself and switches the grid cells to 255x400.
            loader.StartCoroutine(loader.LoadCategoryRoomsAndTags("https://www.valdara.com/directory/game/yz"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 1 && Card(grid.GetChild(0)) == "70 主播丁 聊天房间"));
            Assert.Equal(1, Go("/Canvas/Rooms/Tags").transform.childCount);
            var tag = Get<CategoryItemUI>("/Canvas/Rooms/Tags/CategoryItem(Clone)");
            Assert.Equal("全部 /directory/game/yz", tag.CategoryName + " " + tag.url);
            Assert.Equal(new Vector2(255, 400), loader.Grid.cellSize);
        }

        [Fact]
        public void FirstWindowIsPackedAtOnceAndScrollingLoadsTheNext()
        {
            // 多房：56张卡片，每个窗口28张
            new DataService("valdaraDanmu.db")._connection.Insert(new HistoryCategory { Name = "多房", Url = "/directory/game/dv", Time = 1 });
            Home();
            var grid = Go(Grid).transform;
            // Covers of the w-th block of 28 cards: window 0 is cards 0 to 27, window 1 is cards
            // 28 to 55.
            Texture[] Window(int w) { return Enumerable.Range(w * 28, 28).Select(i => Cover(grid.GetChild(i)).texture).ToArray(); }
            // Packed means all 28 covers share one texture; the next assertion shows that each
            // card shows a different uvRect of it.
            bool Packed(int w) { var t = Window(w); return t[0] != null && t.All(x => x == t[0]); }

            Assert.True(Engine.RunUntil(() => grid.childCount == 56 && Packed(0)));
            Assert.Equal(28, Enumerable.Range(0, 28).Select(i => Cover(grid.GetChild(i)).uvRect).Distinct().Count());
            // The second window stays unloaded until it is scrolled into view.
            Assert.False(Packed(1));

            // A 3000-unit upward drag scrolls down to the second window, which gets its own shared
            // texture, not the first one's.
            Engine.Drag(grid.GetChild(0).gameObject, 0, 3000);
            Assert.True(Engine.RunUntil(() => Packed(1)));
            Assert.NotSame(Window(0)[0], Window(1)[0]);
        }

        [Fact]
        public void AReloadedListLoadsItsOwnWindowsAndAShortListScrolls()
        {
            // 历史：多房(56张)、乙房(29张)、射击(3张)
            var ds = new DataService("valdaraDanmu.db");
            ds._connection.Insert(new HistoryCategory { Name = "射击", Url = "/directory/game/sj", Time = 1 });
            ds._connection.Insert(new HistoryCategory { Name = "乙房", Url = "/directory/game/yf", Time = 2 });
            ds._connection.Insert(new HistoryCategory { Name = "多房", Url = "/directory/game/dv", Time = 3 });
            Home();
            var grid = Go(Grid).transform;
            Texture Tex(int i) { return Cover(grid.GetChild(i)).texture; }
            // Boot loads the newest history entry, the 56-card list.
            Assert.True(Engine.RunUntil(() => grid.childCount == 56));
            Engine.Drag(grid.GetChild(0).gameObject, 0, 3000);
            Assert.True(Engine.RunUntil(() => Tex(28) != null && Enumerable.Range(28, 28).All(i => Tex(i) == Tex(28))));
            // Textures of the first list are remembered, so the later lists can be shown to load
            // fresh ones instead of reusing these.
            var old = Enumerable.Range(0, 56).Select(Tex).ToList();

            Engine.Click(Go("/Canvas/Rooms/History/CategoryItem(Clone)[1]"));
            // History[1] is the 29-card list: 28 cards in window 0 and one card in window 1, and
            // both get textures not seen before.
            Assert.True(Engine.RunUntil(() => grid.childCount == 29 && Tex(0) != null && !old.Contains(Tex(0))));
            Engine.Drag(grid.GetChild(0).gameObject, 0, 3000);
            Assert.True(Engine.RunUntil(() => Tex(28) != null && !old.Contains(Tex(28))));

            Engine.Click(Go("/Canvas/Rooms/History/CategoryItem(Clone)[2]"));
            Assert.True(Engine.RunUntil(() => grid.childCount == 3));
            // Three cards are fewer than one window; the drag must still go through without
            // throwing.
            Engine.Drag(grid.GetChild(0).gameObject, 0, 300);
        }

        [Fact]
        public void ClickingARoomCardOpensThatRoom()
        {
            Home();
            OpenShooting();
            RoomInfoManage.RoomId = 0;
            // The third shooting card hands its id and room name to RoomInfoManage, and then scene
            // 1 loads.
            Engine.Click(Go(Grid + "/RoomCard(Clone)[2]"));
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(2003, RoomInfoManage.RoomId);
            Assert.Equal("没有配置", RoomInfoManage.RoomEntity.room_name);
        }

        [Fact]
        public void CardSliderStacksFlipsAndClearsForANewCategory()
        {
            Home();
            var s = Get<CardSliderManage>("/Canvas/CardSlider");
            // Lists the Down, Top and Up piles, each as the texture sizes of its children, joined
            // with |.
            string Stack() { return string.Join("|", new[] { s.Down, s.Top, s.Up }.Select(r => string.Join(",", r.Cast<Transform>().Select(c => Size(c.GetComponent<RawImage>()))))); }
            // At start Down is empty, one card is on Top and two wait in Up.
            Assert.True(Engine.RunUntil(() => Stack() == "|540x210|540x210,540x210"));

            var top = s.Top.GetChild(0);
            var next = s.Up.GetChild(1);
            // The drag moves the top card to Down and the second Up card onto Top.
            Engine.Drag(s.Top.gameObject, 0, -300, 40);
            Assert.Same(top, s.Down.GetChild(0));
            Assert.Same(next, s.Top.GetChild(0));
            // SlideUp brings the Down card back and returns true; with Down empty it returns
            // false.
            Assert.True(s.SlideUp());
            Assert.Same(top, s.Top.GetChild(0));
            Assert.False(s.SlideUp());

            Engine.Click(Go("/Canvas/CardSlider/Categorys/Tab[1]"));
            Assert.True(Engine.RunUntil(() => Stack() == "|320x180|255x400,320x180"));
            // Changing category destroys the old cards, and Unity's overloaded == reports
            // destroyed objects as null.
            Assert.True(top == null && next == null);

            // 清除动画期间再换分类:只有后一个接上
            Engine.Click(Go("/Canvas/CardSlider/Categorys/Tab[0]"));
            Engine.Click(Go("/Canvas/CardSlider/Categorys/Tab[1]"));
            Engine.RunFor(1);
            // One second later only the second tab's cards are stacked.
            Assert.Equal("|320x180|255x400,320x180", Stack());
        }

        [Fact]
        public void PanelsHideAndRestoreAndScreenHelpersWork()
        {
            Home();
            var home = Go("/Canvas/Home");
            var panel = Go("/Canvas/Categories");
            Directory();
            // Opening the directory hides home; picking a category shows home again and hides the
            // panel.
            Assert.False(home.activeSelf);
            Engine.Click(Go("/Canvas/Categories/List/CategoryTag(Clone)/Items/CategoryItem(Clone)"));
            Assert.True(home.activeSelf);
            Assert.False(panel.activeSelf);

            Assert.Equal(AndroidStatusBar.States.Hidden, AndroidStatusBar.navigationBarState);
            // On enter the play-UI animator state shows the navigation bar, and on exit it hides
            // it again. A null animator and a default state info are enough to call it.
            new PlayUIShowState().OnStateEnter(null, default(AnimatorStateInfo), 0);
            Assert.Equal(AndroidStatusBar.States.VisibleOverContent, AndroidStatusBar.navigationBarState);
            new PlayUIShowState().OnStateExit(null, default(AnimatorStateInfo), 0);
            Assert.Equal(AndroidStatusBar.States.Hidden, AndroidStatusBar.navigationBarState);

            MyScreenRotate.ToLandscape();
            // Switching to landscape resizes the root canvas to 960x540.
            Assert.Equal(new Vector2(960, 540), ((RectTransform)Go("/Canvas").transform).sizeDelta);

            Get<CameraManage>("/Camera").SetBackground(1);
            Assert.Equal(new Color(0.1f, 0.1f, 0.1f), Get<Camera>("/Camera").backgroundColor);

            var ios = Get<IosFuc>("/IosFuc");
            ios.UnityNetWork("网络断开");
            Assert.Equal("网络断开", ios.label.text);
            // The network message shown on the label is cleared again within three seconds.
            Assert.True(Engine.RunUntil(() => ios.label.text == null, 3));
        }

        [Fact]
        public void ChangeSceneShowsTheMaskAndBackLeavesTheRoom()
        {
            Home();
            var bar = Go("/StatusBar");
            // The mask shows and home hides at once; the active scene changes only after the next
            // frame.
            Get<ChangeScene>("/ChangeScene").ChangeSceneByName("Room");
            Assert.True(Go("/Canvas/LoadingMask").activeSelf);
            Assert.False(Go("/Canvas/Home").activeSelf);
            Engine.Frame();
            Assert.Equal("Room", SceneManager.GetActiveScene().name);
            // The status bar carries over into the room as the same instance.
            Assert.Same(bar, Go("/StatusBar"));

            var ui = Go("/Canvas/UI");
            // A click on nothing toggles the room UI off, and a second one toggles it back on.
            Engine.Click(null);
            Assert.False(ui.activeSelf);
            Engine.Click(null);
            Assert.True(ui.activeSelf);

            Engine.Click(Go("/Canvas/UI/Back"));
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Engine.Frame();
            Assert.Same(bar, Go("/StatusBar"));
            // Going back to Main must not create a second StatusBar, and SceneManage is present
            // there again.
            Assert.Null(Go("/StatusBar[1]"));
            Assert.NotNull(Go("/SceneManage"));
        }

        [Fact]
        public void AdsInitAndShowOnAndroidAndABannerClickClosesIt()
        {
            var platform = Application.platform;
            // The platform is forced to Android so the ad code goes through AndroidJavaObject,
            // whose calls are recorded. finally restores it for the other tests.
            Application.platform = RuntimePlatform.Android;
            try
            {
                AndroidJavaObject.Calls.Clear();
                Home();
                // Only calls containing the ad prefix are kept, with the prefix stripped: Init
                // first, then ShowInterstitialAd.
                Assert.Equal(new[] { "Init", "ShowInterstitialAd" }, AndroidJavaObject.Calls.Where(c => c.Contains("GDT.")).Select(c => c.Substring(c.IndexOf("GDT.") + 4)));
                // A banner-click message sent to the AD object makes it close the banner.
                Go("/AD").SendMessage("Msg", "GDT_Banner_onADClicked");
                Assert.EndsWith("GDT.CloseBannerAd", AndroidJavaObject.Calls.Last());
            }
            finally
            {
                Application.platform = platform;
            }
        }

        [Fact]
        public async Task WebApiHelpersMapJsonAndGiveNullOnFailure()
        {
            Stub.Ensure();
            // ToEntityAsync and ToEntityListAsync hand back the entity itself, read without await;
            // only the _Task variant is awaited.
            var room = "https://www.valdara.com/live/room/info/2001".ToEntityAsync<RoomsEntity>();
            Assert.Equal("0 2001 测试房间 主播甲", room.error + " " + room.data.room_id + " " + room.data.room_name + " " + room.data.nickname);
            var hot = ValdaRaUIAPI.MainHotUrl().ToEntityListAsync<RoomsEntity>();
            Assert.Equal(new[] { "测试房间", "第二个房间", "没有配置" }, hot.data.Select(r => r.room_name));
            Assert.Equal("主播甲", (await "https://www.valdara.com/live/room/info/2001".ToEntityAsync_Task<RoomsEntity>(CancellationToken.None)).data.nickname);
            // Nothing answers on port 1, so the Task variant yields null instead of throwing.
            Assert.Null(await "https://www.valdara.com:1/x".ToEntityAsync_Task<RoomsEntity>(CancellationToken.None));

            // ToRoomKey returns the id as text when it has one, else the fallback name, else
            // empty.
            Assert.Equal("5", ((int?)5).ToRoomKey("射击"));
            Assert.Equal("射击", ((int?)null).ToRoomKey("射击"));
            Assert.Equal("", ((int?)null).ToRoomKey(null));

            Thread ranOn = null;
            IEnumerator Mark() { ranOn = Thread.CurrentThread; yield break; }
            new GameObject("UnityThread").AddComponent<UnityThread>();
            // DownHtml is given a host object and a coroutine. ranOn matching the test thread
            // shows the coroutine ran on the engine's main thread, through UnityThread.
            new ValdaRaUIAPI().DownHtml(new GameObject("Runner").AddComponent<CameraManage>(), "https://www.valdara.com/2001", Mark());
            Assert.True(Engine.RunUntil(() => ranOn != null));
            Assert.Same(Thread.CurrentThread, ranOn);
        }

        [Fact]
        public void DebugKeysBatchCombineAndClearTheCards()
        {
            Home();
            var s = Get<CardSliderManage>("/Canvas/CardSlider");
            Assert.True(Engine.RunUntil(() => s.Up.childCount == 2));
            var batch = Go(Content + "StaticBatch");
            StaticBatchingUtility.Combined.Clear();
            Engine.Key(KeyCode.B);
            // Key B passes exactly the StaticBatch object to StaticBatchingUtility.
            Assert.Equal(new[] { batch }, StaticBatchingUtility.Combined);

            // Key K combines the batch's meshes into four parts and empties the card slider within
            // two seconds.
            Engine.Key(KeyCode.K);
            var combined = batch.GetComponent<MeshFilter>().sharedMesh.combined;
            Assert.Equal(4, combined.Length);
            Assert.All(combined, c => Assert.Equal(1, c.transform.m33));
            Assert.True(Engine.RunUntil(() => s.Top.childCount + s.Up.childCount == 0, 2));
        }
    }
}
