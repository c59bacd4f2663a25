/*
 * Builds in code the object trees of the two scenes, with BuildMain registered as index 0 and
 * BuildRoom as index 1. Components are wired to each other by assigning fields and adding event
 * listeners. The private helpers at the bottom create named nodes with RectTransforms sized for a
 * 540×960 layout, add components, and make buttons, toggles, masks, grids and room cards. Several
 * blocks are ordered so that one component's Start has prepared what a later component reads.
 */
using System.Linq;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the Unity scenes hold: the objects, prefabs and wiring of scene 0 (home and browsing) and
/// scene 1 (room). Start runs in the order components are added here.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Index 1 is the one RoomItemUI.OnPointerClick loads.
        Engine.RegisterScene(0, "Main", BuildMain);
        Engine.RegisterScene(1, "Room", BuildRoom);
    }

    public static void BuildMain()
    {
        // Its Start opens the database that HistoryLookCategoryUI.Start reads.
        New<ValdaraDanmuDB>("DB");
        // The camera node carries the background colours, the frame-rate manager pointed at this
        // camera, and the detector that temporarily switches that manager's Mode.
        var cam = Node("Camera");
        var camera = Add<Camera>(cam);
        Add<CameraManage>(cam).BgColors = new[] { Color.white, new Color(0.1f, 0.1f, 0.1f) };
        // ScreenProtraitWorldWidth reads renderCam through the static Instance, so the camera has
        // to be assigned here.
        Add<CameraRenderManage>(cam).renderCam = camera;
        Add<RenderChangingDetecter>(cam);
        New<ImageDownLoad>("ImageDownLoad");
        New<UnityThread>("UnityThread");
        New<StatusBarShow>("StatusBar");
        New<MySeceneManage>("SceneManage").CurrentSeceneName = "Main";
        var ios = New<IosFuc>("IosFuc");
        ios.label = Add<Text>(ios);
        New<Ad>("Ad").ShowInterstitialOnStart = true;
        var change = New<ChangeScene>("ChangeScene");

        // Every later page hangs under this one 540×960 canvas.
        var c = Canvas().transform;
        Add<MyScreenRotate>(c).NeedCaculateSize = true;

        // 首页
        var home = New<ScrollRect>("Home", c, 540, 960);
        // The content is 1600 tall inside a 960-tall viewport, which is what lets the home page
        // scroll.
        var content = home.content = Rt("Content", home.transform, 540, 1600);
        var carousel = Rt("Carousel", content, 540, 210);
        var strip = New<RollImages>("Strip", carousel, 540, 210);
        // Page 0 rests at -RollImgWidth / 2, where RollImage.OnPointerUp expects it.
        strip.transform.localPosition = new Vector3(-270, 0, 0);
        var dots = Rt("Dots", carousel);
        for (int i = 0; i < 3; i++)
        {
            // Pages sit at x = 0, 540 and 1080, one page width apart, and dot 0 starts red to mark
            // the first page.
            var page = Rt("Page", strip.transform, 540, 210);
            page.anchoredPosition = new Vector2(540 * i, 0);
            Add<RawImage>(page);
            Add<RollImage>(page);
            New<Image>("Dot", dots).color = i == 0 ? Color.red : Color.white;
        }
        // The batch holds three 540×210 items, each a RawImage with its own MeshFilter.
        var batch = New<RollImagesStaticBatch>("StaticBatch", content, 540, 210);
        Add<ManualStaticBatch>(batch);
        Add<MeshFilter>(batch);
        for (int i = 0; i < 3; i++)
        {
            Add<MeshFilter>(New<RawImage>("Item", batch.transform, 540, 210));
        }
        var categoryButton = New<Button>("CategoryButton", content);
        // Eight 3-text cards fill a grid whose cells are 255 wide and 255 tall.
        var hot = Add<MainHotUI>(Grid("Hot", content, 255));
        for (int i = 0; i < 8; i++)
        {
            Card(Node("Room", hot.transform), 3);
        }
        var yanZhi = New<MainYanZhiUI>("YanZhi", content, 540);
        // The array length of 6 matches the loop, and each group gets two cards with 4 texts.
        yanZhi.CategoryTransformRoots = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            var root = yanZhi.CategoryTransformRoots[i] = Grid("Group", yanZhi.transform, 400).transform;
            Card(Node("Room", root), 4);
            Card(Node("Room", root), 4);
        }
        var pages = Add<MainPageManage>(content);
        // These four sections are the ones MainPageManage.Reload is handed.
        pages.pages = new IReloadable[] { strip, hot, yanZhi, batch };
        var loading = New<LoadingUIManage>("Loading", home.transform, 60, 60);
        loading.Ctn = content;
        loading.Img = Add<RawImage>(loading);
        // When loading triggers, the pages reload first and the loading indicator resets second,
        // in the order the listeners are added.
        loading.TriggerLoading = new UnityEvent();
        loading.TriggerLoading.AddListener(pages.Reload);
        loading.TriggerLoading.AddListener(loading.Reset);
        // Every scroll position change of the home page is forwarded to the loading indicator.
        home.onValueChanged.AddListener(loading.ScrollViewValueChange);

        // 房间列表,池要在WebPageLoader之前加,它的Start填池
        var rooms = Rt("Rooms", c, 540, 960);
        var pool = New<ObjectsPool>("Pool", rooms);
        // The pool is built from a RoomCard prefab with 3 texts, 60 copies to start.
        pool.InitialCount = 60;
        pool.Prefab = Card(Prefab("RoomCard"), 3);
        var item = Prefab("CategoryItem");
        // This one CategoryItem prefab is shared by the tag bar, the history list and the category
        // tags, and its Name label is the text that TagUI underlines.
        Add<CategoryItemUI>(item).Name = Add<TextMeshProUGUI>(item);
        var tags = New<TagUI>("Tags", rooms);
        tags.TagPrefab = item;
        var scroll = New<ScrollRect>("RoomScroll", rooms, 540, 800);
        var smart = Add<SmartScrollRect>(scroll);
        smart.rect = scroll;
        var grid = Grid("Grid", scroll.transform, 255);
        scroll.content = (RectTransform)grid.transform;
        // The same WebPageLoader is given to TagUI, to the history list and to the category panel,
        // so a tag clicked anywhere loads into this grid.
        var loader = tags.Loader = Add<WebPageLoader>(grid);
        loader.Grid = grid;
        loader.TagUIManage = tags;
        // The loader's three events are routed to SmartScrollRect, so the scroll view learns of
        // added items, the end of the list and reloads.
        loader.UperLoaded = new WebPageLoader.ItemLoadEvent();
        loader.UperLoaded.AddListener(smart.ContentChange);
        loader.UperAllLoaded = new UnityEvent();
        loader.UperAllLoaded.AddListener(smart.ContentAllLoaded);
        loader.Reload = new UnityEvent();
        loader.Reload.AddListener(smart.ContentReload);
        var combine = smart.TextureCombine = Add<SmartTextureCombine>(grid);
        combine.SubObjectCreated = false;
        combine.Complete = new UnityEvent();
        // History uses the shared CategoryItem prefab as its entry template.
        var history = New<HistoryLookCategoryUI>("History", rooms);
        history.CategoryUIPrefab = item;
        history.Loader = loader;

        // 卡片
        var slider = New<CardSliderManage>("CardSlider", c, 540, 960);
        slider.Down = Rt("Down", slider.transform);
        slider.Up = Rt("Up", slider.transform);
        slider.Top = Rt("Top", slider.transform);
        Add<CardSliderTopManage>(slider.Top);
        slider.CardPrefab = Prefab("Card", 300, 400);
        Add<RawImage>(slider.CardPrefab);
        var tabs = New<CategorysUIManage>("Categorys", slider.transform);
        tabs.Focus = Rt("Focus", tabs.transform);
        for (int i = 0; i < 4; i++)
        {
            // Copying i into k gives each lambda its own index; capturing i directly would make
            // every tab pass 4.
            int k = i;
            // The four tabs stack 60 apart, at y = 0, -60, -120 and -180.
            Btn("Tab", tabs.transform, () => slider.ChangeToNewCategory(k)).transform.localPosition = new Vector3(0, -60 * i, 0);
        }

        // 分类面板:盖住它前面的页面;CategoryButton第一次打开它时CategoryTagLoader.Start填充
        var panel = New<UITop>("Categories", c, 540, 960);
        panel.gameObject.SetActive(false);
        categoryButton.onClick.AddListener(panel.HideUnderUI);
        var list = New<CategoryTagLoader>("List", panel.transform);
        list.CategoryTagPrefab = Prefab("CategoryTag");
        // Each category tag has a Title text and an Items root filled with the shared CategoryItem
        // prefab.
        var tagUI = Add<CategoryTagUI>(list.CategoryTagPrefab);
        tagUI.title = Tmp("Title", tagUI.transform);
        tagUI.itemRoot = Rt("Items", tagUI.transform);
        tagUI.itemPrefab = item;
        list.Loader = loader;
        list.History = history;
        list.UIToper = panel;

        // 登录
        var login = New<LoginWebView>("Login", c);
        // The login command in Program finds these fields and the SignIn button by the paths
        // /Canvas/Login/UserName, /Password and /SignIn, so renaming them breaks it.
        login.UserName = New<TMP_InputField>("UserName", login.transform);
        login.Password = New<TMP_InputField>("Password", login.transform);
        login.Status = Tmp("Status", login.transform);
        Btn("SignIn", login.transform, login.SignIn);

        // The full-screen mask is handed to ChangeScene and starts inactive.
        var mask = New<UITop>("LoadingMask", c, 540, 960);
        Add<TextMeshProUGUI>(mask).text = "加载中...";
        mask.gameObject.SetActive(false);
        change.LoadingSceneMask = mask.gameObject;
    }

    public static void BuildRoom()
    {
        // Scene 1 builds its own DB node because the filter panels here read
        // ValdaraDanmuDB.Instance in Start.
        New<ValdaraDanmuDB>("DB");
        New<MySeceneManage>("SceneManage").CurrentSeceneName = "Room";
        // 弹幕一直在滚动,按60帧渲染
        var cam = Node("Camera");
        var render = Add<CameraRenderManage>(cam);
        render.renderCam = Add<Camera>(cam);
        // UnLimited makes CameraRenderManage.Update request 60 fps. No RenderChangingDetecter is
        // added in this scene, so nothing switches Mode back to Low.
        render.Mode = CameraRenderReflashMode.UnLimited;
        var canvas = Canvas();
        var c = canvas.transform;
        // DanMuSender.Start sets the callback that DanmuCanvasManage.Start calls, so it is added first.
        var sender = Add<DanMuSender>(c);
        var manage = Add<DanmuCanvasManage>(c);

        // The danmu area covers the whole 540×960 canvas and is shared by DanmuCanvasManage and
        // the layout component.
        var root = manage.DanmuRoot = Rt("Danmu", c, 540, 960);
        var paiBan = Add<DanmuPaiBanTextMeshPro>(root);
        paiBan.DanmuRoot = root;
        paiBan.DanmuPrefab = Prefab("Danmu");
        var danmu = Add<DanmuManageTextMeshPro>(paiBan.DanmuPrefab);
        danmu.txt = Add<TextMeshProUGUI>(danmu);
        // Six colours are available for other users' danmu, and yellow marks the viewer's own.
        danmu.time_normal = 8;
        paiBan.DanMuColor = new[] { Color.white, Color.red, new Color(0.3f, 0.6f, 1), new Color(1, 0.5f, 0), new Color(0.7f, 0.3f, 1), new Color(0.3f, 1, 0.3f) };
        paiBan.SelftDanmuColor = new Color(1, 1, 0);

        // 点空白处切换显示的界面
        var ui = manage.UIRoot = Node("UI", c);
        var u = ui.transform;
        Btn("Back", u, manage.GoBack);
        var statistics = New<DanMuStatistics>("Statistics", u);
        statistics.DanmuAVGLevel = Tmp("AvgLevel", statistics.transform);
        statistics.UserSendFrequence = Tmp("Frequence", statistics.transform);
        statistics.HotWord = Tmp("HotWord", statistics.transform);
        // 开关先按设置置好再加监听
        var setting = New<DanmuSetting>("Settings", u);
        var s = setting.transform;
        // These toggles read the same keys that DanmuSetting writes. When a key is absent,
        // ShowFansPai starts on (default 1) and ShowUserInfo starts off (default 0).
        Tgl("ShowFansPai", s, PlayerPrefs.GetInt(DanmuSetting.ShowFansPaiKey, 1) == 1, setting.ShowFansPai);
        Tgl("ShowUserInfo", s, PlayerPrefs.GetInt(DanmuSetting.ShowUserInfoKey, 0) == 1, setting.ShowUserInfo);
        // Each Switch toggle stores its state under its own key; AnalysisOnOff also forwards the
        // change to the statistics panel.
        Switch("SoundsOnOff", s);
        Switch("AnalysisOnOff", s, statistics.OnOffSwitch);
        Switch("AutoBanJinYanUser", s);

        // The Keyword prefab, a KeywordItem with a text and a Delete button, is shared by the
        // three filter panels below.
        var keyword = Prefab("Keyword");
        Add<KeywordItem>(keyword);
        Add<TextMeshProUGUI>(keyword);
        New<Button>("Delete", keyword.transform);
        foreach (var type in new[] { KeywordTypeEnum.BanDMCtn, KeywordTypeEnum.BanUserName, KeywordTypeEnum.BanLvl })
        {
            // Each panel is named after its enum value, for example "BanUserName", and adds what
            // is typed into its input as a keyword of its own type.
            var filter = New<FilterWordManageBase>(type.ToString(), u);
            filter.KeywordType = type;
            filter.InputField = New<TMP_InputField>("Input", filter.transform);
            filter.ItemRoot = Rt("Items", filter.transform);
            filter.KeywordItemPrefab = keyword;
            Btn("Add", filter.transform, filter.Add);
        }
        var words = New<FilterWordManage>("FilterWords", u);
        Add<Image>(words);
        words.InputField = New<TMP_InputField>("Input", words.transform);
        Btn("Apply", words.transform, words.ApplyInput);
        Btn("ShowFilterWords", u, words.Show);

        // 发送面板:对话框盖住连接遮罩和输入栏,遮罩盖住输入栏,遮罩的UITop先加
        var send = Rt("SendPanel", u);
        var bar = Rt("Bar", send);
        // Send passes no count and Send3 passes 3; both lambdas go to the same DanMuSender.
        sender.DanMuInputField = New<TMP_InputField>("Input", bar);
        Btn("Send", bar, () => sender.Send());
        Btn("Send3", bar, () => sender.Send(3));
        // The cooldown mask sits over the bar and starts hidden.
        sender.DmSendBtnCDMask = Node("CDMask", bar);
        Tmp("Text", sender.DmSendBtnCDMask.transform);
        sender.DmSendBtnCDMask.SetActive(false);
        // Both overlays are UITop masks with HideUnderUIByStart set. The dialog's OK button calls
        // NeedSendDanmu.
        sender.ConnectingMask = Mask("ConnectingMask", send, "连接中...");
        sender.NeedSendDanmuDialog = Mask("NeedSendDanmuDialog", send, "是否发送弹幕?");
        Btn("OK", sender.NeedSendDanmuDialog.transform, sender.NeedSendDanmu);

        var tips = New<TipsManage>("Tips", c);
        tips.TipsPanel = Node("Panel", tips.transform);
        tips.TipsText = Tmp("Text", tips.TipsPanel.transform);
        tips.TipsPanel.SetActive(false);
        var target = New<FilterTargetDanmuSetting>("FilterTarget", c);
        var t = target.transform;
        target.UserName = Tmp("UserName", t);
        target.Content = Tmp("Content", t);
        Btn("FilterUser", t, target.FilterUser);
        Btn("JuBao", t, target.JuBao);
        Btn("BlackUser", t, target.BlackUser);
        Btn("Close", t, target.Close);
        // The layout component writes its log into this text on the room canvas.
        paiBan.LogTxt = Tmp("Log", c);
        New<MSC>("MSC");
    }

    static GameObject Node(string name, Transform parent = null, float w = 0, float h = 0)
    {
        // The node is parented with worldPositionStays false, so its local position and size are
        // kept as set. The default w and h of 0 give a zero sizeDelta.
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }
    static RectTransform Rt(string name, Transform parent = null, float w = 0, float h = 0)
    {
        return (RectTransform)Node(name, parent, w, h).transform;
    }
    static GameObject Prefab(string name, float w = 0, float h = 0)
    {
        // The prefab is left unparented; callers assign it to template fields rather than placing
        // it.
        var go = Engine.Prefab(name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }
    /// <summary>o: a GameObject or a component on it</summary>
    static T Add<T>(Object o) where T : Component
    {
        // A GameObject is used directly and anything else is cast to Component. Passing any other
        // Object throws InvalidCastException.
        return (o as GameObject ?? ((Component)o).gameObject).AddComponent<T>();
    }
    static T New<T>(string name, Transform parent = null, float w = 0, float h = 0) where T : Component
    {
        // New creates a node and adds T in one step, which is why most components here get their
        // own child object.
        return Node(name, parent, w, h).AddComponent<T>();
    }
    static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        var t = New<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var b = New<Button>(name, parent);
        b.onClick.AddListener(onClick);
        return b;
    }
    /// <summary>
    /// isOn is set before any listener is attached, so setting the initial state invokes none of
    /// the callbacks.
    /// </summary>
    static void Tgl(string name, Transform parent, bool isOn, params UnityAction<bool>[] onChanged)
    {
        var t = New<Toggle>(name, parent);
        t.isOn = isOn;
        foreach (var a in onChanged)
            t.onValueChanged.AddListener(a);
    }
    static void Switch(string key, Transform parent, params UnityAction<bool>[] onChanged)
    {
        var s = OnOffSwitchSetting.GetInstance(key);
        // The setting's own Switch is prepended, so the stored value updates before any extra
        // listener runs.
        Tgl(key, parent, s.IsOn, onChanged.Prepend(s.Switch).ToArray());
    }
    static GameObject Mask(string name, Transform parent, string text)
    {
        // Masks are 540×300 panels holding one text.
        var top = New<UITop>(name, parent, 540, 300);
        top.HideUnderUIByStart = true;
        Tmp("Text", top.transform, text);
        return top.gameObject;
    }
    static CanvasScaler Canvas()
    {
        // The canvas is created unparented, as a scene root, with a 540×960 reference resolution.
        var scaler = New<CanvasScaler>("Canvas", null, 540, 960);
        scaler.referenceResolution = new Vector2(540, 960);
        return scaler;
    }
    static GridLayoutGroup Grid(string name, Transform parent, float cellHeight)
    {
        // With 255-wide cells in a 540-wide grid, two cells fit per row (510) and a third would
        // not (765).
        var grid = New<GridLayoutGroup>(name, parent, 540);
        grid.cellSize = new Vector2(255, cellHeight);
        return grid;
    }
    /// <summary>房间卡片:封面在子物体Cover上,ImageItemManage和RawImage同在那里</summary>
    static GameObject Card(GameObject go, int texts)
    {
        // The 255×255 cover carries both ImageItemManage and its RawImage, which
        // RoomItemUI.InitialImage fills.
        var img = New<ImageItemManage>("Cover", go.transform, 255, 255);
        img.Img = Add<RawImage>(img);
        // A 2×2 texture is the fallback RoomItemUI shows when a download fails.
        img.DefaultTexture = new Texture2D(2, 2);
        var room = Add<RoomItemUI>(go);
        room.imgManage = img;
        // Every card is built with one text slot per count, and RoomItemUI.Initial reads texts[2]
        // as the room name.
        room.Texts = Enumerable.Range(0, texts).Select(i => Tmp("Text", go.transform)).ToArray();
        return go;
    }
}
