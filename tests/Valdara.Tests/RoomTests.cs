/*
 * Runs the room scene (scene 1) against the Stub site and chat server. It checks how comments are
 * displayed and filtered, the statistics and speech output, sending with cooldown, reports and
 * bans, and the raw SDK client. Open does what a room-card click does, WaitFor polls until a
 * comment with the given text has just entered the screen, and Connect confirms the send dialog
 * and waits for login. Static switches and settings are reset in both the constructor and Dispose,
 * so no test inherits another's state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Valdara.Api.Entity;
using Valdara.SDK;
using Valdara.SDK.Messages;
using Xunit;

namespace Valdara.Tests
{
    /// <summary>
    /// 房间场景：2004房间每0.5秒有路人甲(12级,col 1)说“你好”、路人乙(3级,col 2)说“666”
    /// </summary>
    public class RoomTests : EngineTest, IDisposable
    {
        const string SendPanel = "/Canvas/UI/SendPanel/";
        /// <summary>
        /// Colour expected for one's own comments and for those of saved accounts.
        /// </summary>
        static readonly Color Own = new Color(1, 1, 0);

        public RoomTests()
        {
            Stub.Ensure();
            Scenes.Register();
            SwitchesOff();
            // Fans badges off by default; the first test turns them on for itself.
            PlayerPrefs.SetInt(DanmuSetting.ShowFansPaiKey, 0);
        }

        /// <summary>
        /// new hides EngineTest.Dispose. Because this class lists IDisposable again, xUnit's call
        /// goes to this version, which then chains to the base to reset the engine and delete the
        /// temp directory.
        /// </summary>
        public new void Dispose()
        {
            SwitchesOff();
            base.Dispose();
        }

        // 开关是进程内的单例，弹幕显示用户信息的设置是静态的(新弹幕在Start读设置之前就显示了)，不能留给别的测试
        static void SwitchesOff()
        {
            foreach (var key in new[] { "SoundsOnOff", "AnalysisOnOff", "AutoBanJinYanUser" })
                OnOffSwitchSetting.GetInstance(key).IsOn = false;
            foreach (var field in new[] { "IsShowUserInfo", "IsShowFansPai" })
                typeof(DanmuManageTextMeshPro).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// 和点房间卡片一样：记下房间，载入场景1
        /// </summary>
        static void Open(int id)
        {
            RoomInfoManage.RoomId = id;
            // Only room_id is set, the rest of the entity stays default.
            RoomInfoManage.RoomEntity = new RoomEntity { room_id = id };
            Engine.LoadScene(1);
        }

        static GameObject Go(string path)
        {
            return Engine.Find(path);
        }

        static string Text(string path)
        {
            return Go(path).GetComponent<TextMeshProUGUI>().text;
        }

        static string Tip { get { return Text("/Canvas/Tips/Panel/Text"); } }

        static void WaitTip(string tip)
        {
            Assert.True(Engine.RunUntil(() => Tip == tip, 5), Tip);
        }

        /// <summary>
        /// 正显示着、刚从右边进来的弹幕
        /// </summary>
        static bool Fresh(DanmuManageTextMeshPro d)
        {
            // A comment within 30 units of the start X has just come in from the right. This keeps
            // older comments that are still crossing from matching.
            return d.txt.enabled && d.X > DanmuPaiBanTextMeshPro.Instance.danmuStartPosiX - 30;
        }

        static DanmuManageTextMeshPro[] Comments()
        {
            return Go("/Canvas/Danmu").GetComponentsInChildren<DanmuManageTextMeshPro>();
        }

        static DanmuManageTextMeshPro WaitFor(string text)
        {
            DanmuManageTextMeshPro d = null;
            // The assignment inside the predicate keeps the match for return; the text doubles as
            // the failure message.
            Assert.True(Engine.RunUntil(() => (d = Comments().FirstOrDefault(c => Fresh(c) && c.txt.text == text)) != null, 5), text);
            return d;
        }

        /// <summary>
        /// 先等已在路上的弹幕走开，再看s秒内有没有新弹幕
        /// </summary>
        static bool NoneShown(float s)
        {
            Engine.RunFor(0.5f);
            // Returns true only when no fresh comment appears within s seconds.
            return !Engine.RunUntil(() => Comments().Any(Fresh), s);
        }

        static void AddFilter(string panel, string word)
        {
            Engine.Type(Go("/Canvas/UI/" + panel + "/Input"), word);
            Engine.Click(Go("/Canvas/UI/" + panel + "/Add"));
            // The added word shows up as a Keyword row in that panel's list.
            Assert.Equal(word, Text("/Canvas/UI/" + panel + "/Items/Keyword(Clone)"));
        }

        /// <summary>
        /// 点对话框的确定，等连接遮罩消失(登录成功)
        /// </summary>
        static void Connect()
        {
            Engine.Click(Go(SendPanel + "NeedSendDanmuDialog/OK"));
            // Eight seconds, because login goes over the chat socket.
            Assert.True(Engine.RunUntil(() => !Go(SendPanel + "ConnectingMask").activeSelf, 8));
            Assert.True(Go(SendPanel + "Bar").activeSelf);
        }

        static void LongPress(string text)
        {
            // Pressing for 0.6 seconds counts as a long press and opens FilterTarget for that
            // comment.
            Engine.Press(WaitFor(text).gameObject, 0.6f);
            Assert.True(Go("/Canvas/FilterTarget").activeSelf);
        }

        /// <summary>
        /// 桩网站登录，返回cookie字符串
        /// </summary>
        static string SignIn(string user, string password)
        {
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", user }, { "password", password } });
                // Blocks on Result; the response body is returned as-is as the cookie string.
                return http.PostAsync("https://www.valdara.com/member/login", form).Result.Content.ReadAsStringAsync().Result;
            }
        }

        static ChatMessage Chat(string stt)
        {
            // Same STT form as a server chatmsg, so tests can hand-build a target for reports and
            // bans.
            return new ChatMessage(STTSerializer.Deserialize(new BaseMessage("", MsgType.ServerToClient), "type@=chatmsg/" + stt));
        }

        static string Info(string nn, int level)
        {
            // Rich-text suffix appended when user info is shown: nickname and level in a small,
            // raised, blue span.
            return "<voffset=0.2em><size=70%><#00BFFF>" + nn + " " + level + "级</sup></color></size></voffset>";
        }

        [Fact]
        public void LiveChatShowsOthersInTheirColoursFriendsInOwnColourAndRecycles()
        {
            PlayerPrefs.SetInt(DanmuSetting.ShowUserInfoKey, 1);
            PlayerPrefs.SetInt(DanmuSetting.ShowFansPaiKey, 1);
            // Saving the second passer-by as an account makes their comments count as a friend's.
            UsersManage.Instance.Add("uid=9102; nickname=" + Uri.EscapeDataString("路人乙"));
            Open(2004);
            // 走得快些，离开屏幕不用等8秒
            DanmuPaiBanTextMeshPro.Instance.DanmuPrefab.GetComponent<DanmuManageTextMeshPro>().time_normal = 2;

            // A stranger's comment gets its col colour (col 1 is red), with the fans badge before
            // the text and the user info after it.
            var other = WaitFor("<voffset=0.2em><size=70%><#00FFFF>粉团 5级</sup></color></size></voffset>你好" + Info("路人甲", 12));
            Assert.Equal(Color.red, other.txt.color);
            // A friend's comment is prefixed with the nickname and drawn in Own rather than its
            // col colour.
            var friend = WaitFor("路人乙:666" + Info("路人乙", 3));
            Assert.Equal(Own, friend.txt.color);

            // At time_normal 2 it leaves the screen within 4 seconds, then it is hidden and back
            // in the pool.
            Assert.True(Engine.RunUntil(() => other.IsHide, 4));
            Assert.False(other.txt.enabled);
            Assert.Contains(other.gameObject, DanmuPaiBanTextMeshPro.DanmuPool);
        }

        [Fact]
        public void TextPathShowsCommentsAsTextObjects()
        {
            Open(2004);
            var root = Go("/Canvas/Danmu");
            // Swaps in the Text-based layout: the TMP layout is disabled, and DanmuPaiBan gets its
            // own prefab, info object and colours.
            root.GetComponent<DanmuPaiBanTextMeshPro>().enabled = false;
            var paiBan = root.AddComponent<DanmuPaiBan>();
            paiBan.DanmuRoot = (RectTransform)root.transform;
            var info = new GameObject("Info");
            info.transform.SetParent(root.transform, false);
            info.AddComponent<Text>().fontSize = 20;
            paiBan.DanmuInfomationObject = (RectTransform)info.transform;
            paiBan.DanmuPrefab = Engine.Prefab("TextDanmu");
            var prefab = paiBan.DanmuPrefab.AddComponent<DanmuManage>();
            prefab.txt = paiBan.DanmuPrefab.AddComponent<Text>();
            prefab.time = 8;
            // No account is saved here, yet 666 (col 2) comes out in Own, the element at index 2,
            // so col indexes this array.
            paiBan.DanMuColor = new[] { Color.white, Color.red, Own };
            paiBan.SpeedChange(0.5f);

            DanmuManage d = null;
            Assert.True(Engine.RunUntil(() => (d = root.GetComponentsInChildren<DanmuManage>().FirstOrDefault(c => c.txt.text == "666")) != null, 5));
            Assert.Equal(Own, d.txt.color);
            // 速度0.5：12秒走完全程
            Assert.Equal(2 * paiBan.danmuStartPosiX + d.Width, d.V * 12, 1);
            // After 0.2 seconds the comment has moved left of where it started.
            Engine.RunFor(0.2f);
            Assert.True(d.X < paiBan.danmuStartPosiX);
        }

        [Fact]
        public void FilteredCommentsStayHiddenUntilTheFilterRowIsDeleted()
        {
            // 存下的屏蔽词带Windows换行和空行
            PlayerPrefs.SetInt("DBInit", 1);
            // Words are split on line breaks, and the blank line between them must not become an
            // empty filter: 666 and the greeting are expected to show once the panel rows are
            // deleted.
            PlayerPrefs.SetString(FilterWordManage.FilterWordsKey, "广告\r\n\r\n刷屏");
            Open(2004);
            // 66 blocks 666 by content and 12 blocks the level-12 sender, so neither comment
            // shows.
            AddFilter("BanDMCtn", "66");
            AddFilter("BanLvl", "12");
            Assert.True(NoneShown(2));

            Engine.Click(Go("/Canvas/UI/BanDMCtn/Items/Keyword(Clone)/Delete"));
            Engine.Click(Go("/Canvas/UI/BanLvl/Items/Keyword(Clone)/Delete"));
            WaitFor("666");
            WaitFor("你好");

            // Blocking the second user by name and applying a filter word matching the greeting
            // hides both senders again.
            AddFilter("BanUserName", "路人乙");
            Engine.Click(Go("/Canvas/UI/ShowFilterWords"));
            Engine.Type(Go("/Canvas/UI/FilterWords/Input"), "你");
            Engine.Click(Go("/Canvas/UI/FilterWords/Apply"));
            Assert.True(NoneShown(2));
        }

        [Fact]
        public void LongPressOpensTheSendersPanelThatFiltersThem()
        {
            Open(2004);
            LongPress("666");
            Assert.Equal("路人乙", Text("/Canvas/FilterTarget/UserName"));
            Assert.Equal("666", Text("/Canvas/FilterTarget/Content"));

            // FilterUser closes the panel, makes IsVaild reject the name as a BanUserName, and
            // shows a confirming tip.
            Engine.Click(Go("/Canvas/FilterTarget/FilterUser"));
            Assert.False(Go("/Canvas/FilterTarget").activeSelf);
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanUserName, "路人乙"));
            WaitTip("已将 路人乙 加入屏蔽人列表");
        }

        [Fact]
        public void StatisticsShowLevelSharesRateAndHotCharacters()
        {
            OnOffSwitchSetting.GetInstance("AnalysisOnOff").IsOn = true;
            Open(2004);
            const string stats = "/Canvas/UI/Statistics/";
            // Both senders post at the same rate, so levels 12 and 3 each take 50%.
            Assert.True(Engine.RunUntil(() => Text(stats + "AvgLevel").Contains("12级50%") && Text(stats + "AvgLevel").Contains("3级50%"), 5));
            Assert.True(float.Parse(Text(stats + "Frequence")) >= 1);
            // 第三个字只有666有
            Assert.Matches("^[你6][好6]6$", Text(stats + "HotWord"));
        }

        [Fact]
        public void SoundsOnReadsCommentsAloud()
        {
            OnOffSwitchSetting.GetInstance("SoundsOnOff").IsOn = true;
            var console = Console.Out;
            // Speech output is written to Console; it is captured here and restored in finally,
            // even when the wait fails.
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Open(2004);
                Assert.True(Engine.RunUntil(() => output.ToString().Contains("[speech] "), 5));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Matches(@"\[speech\] (你好|666)\r?\n", output.ToString());
        }

        [Fact]
        public void SignedInUserSendsAndSeesOwnCommentWithCooldown()
        {
            // Signing in through scene 0's login form stores the account that the room then uses.
            Engine.LoadScene(0);
            Engine.Type(Go("/Canvas/Login/UserName"), "alice");
            Engine.Type(Go("/Canvas/Login/Password"), "pw1");
            Engine.Click(Go("/Canvas/Login/SignIn"));
            Assert.True(Engine.RunUntil(() => Text("/Canvas/Login/Status") == "登录成功", 5));

            Open(2001);
            Connect();
            // 自己的弹幕不受屏蔽；自己的账号也算朋友，前面带昵称
            AddFilter("BanUserName", "爱丽丝");
            Engine.Type(Go(SendPanel + "Bar/Input"), "大家好");
            Engine.Click(Go(SendPanel + "Bar/Send"));
            Assert.Equal(Own, WaitFor("爱丽丝:大家好").txt.color);

            var mask = Go(SendPanel + "Bar/CDMask");
            Assert.True(Engine.RunUntil(() => mask.activeSelf, 3));
            // With chatCooldown 2 in the data the mask counts 2, then 1, then closes.
            Assert.Equal("2", Text(SendPanel + "Bar/CDMask/Text"));
            Assert.True(Engine.RunUntil(() => Text(SendPanel + "Bar/CDMask/Text") == "1", 3));
            Assert.True(Engine.RunUntil(() => !mask.activeSelf, 3));
        }

        [Fact]
        public void CooldownZeroClearsTheMask()
        {
            // With a cooldown of 0 the mask still appears, but it has to clear by itself; its text
            // is the failure message.
            Stub.Use(File.ReadAllText("data.json").Replace("\"chatCooldown\": 2", "\"chatCooldown\": 0"));
            UsersManage.Instance.Add(SignIn("alice", "pw1"));
            Open(2001);
            Connect();
            Engine.Type(Go(SendPanel + "Bar/Input"), "零");
            Engine.Click(Go(SendPanel + "Bar/Send"));
            var mask = Go(SendPanel + "Bar/CDMask");
            Assert.True(Engine.RunUntil(() => mask.activeSelf, 3));
            Assert.True(Engine.RunUntil(() => !mask.activeSelf, 3), Text(SendPanel + "Bar/CDMask/Text"));
        }

        [Fact]
        public void SentCommentKeepsItsSlash()
        {
            UsersManage.Instance.Add(SignIn("alice", "pw1"));
            Open(2001);
            Connect();
            // STT uses / between fields, so a slash in user text must be escaped on sending and
            // restored on display.
            Engine.Type(Go(SendPanel + "Bar/Input"), "比分1/2");
            Engine.Click(Go(SendPanel + "Bar/Send"));
            WaitFor("爱丽丝:比分1/2");
        }

        [Fact]
        public void ReportBlockAndAutoBanShowTheirTips()
        {
            UsersManage.Instance.Add(SignIn("alice", "pw1"));
            FilterCommonManage.AutoBanJinYanUser.IsOn = true;
            Open(2004);
            Connect();

            LongPress("你好");
            Engine.Click(Go("/Canvas/FilterTarget/JuBao"));
            // Reporting the greeter succeeds because the comment exists on the server.
            WaitTip("已成功举报此人:路人甲");

            // 服务器上没有这条弹幕，0级的人加入屏蔽列表
            DanMuSender.Instance.DanmuJuBao(Chat("uid@=7002/nn@=鲍勃/level@=0/rid@=2004/cid@=none/"));
            WaitTip("此账号0级特殊无法举报，现已加入屏蔽人列表");
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanUserName, "鲍勃"));

            LongPress("你好");
            Engine.Click(Go("/Canvas/FilterTarget/BlackUser"));
            WaitTip("爱丽丝 禁言了 路人甲，路人甲 已加入屏蔽人列表");
            Assert.False(FilterWordManageBase.IsVaild(KeywordTypeEnum.BanUserName, "路人甲"));

            // 同一个人的第二次禁言通知不再提示
            Go("/Canvas/Tips/Panel/Text").GetComponent<TextMeshProUGUI>().text = "";
            // BlackUser again on the same target; after a second the cleared tip is still empty.
            FilterTargetDanmuSetting.Instance.BlackUser();
            Engine.RunFor(1);
            Assert.Equal("", Tip);
        }

        static DanMuSenderUGUI Ugui()
        {
            Open(2001);
            var canvas = Go("/Canvas");
            // 它的Start要在DanmuCanvasManage.Start给出房间号之前接上回调
            var manage = canvas.GetComponent<DanmuCanvasManage>();
            manage.enabled = false;
            var input = new GameObject("UguiInput").AddComponent<InputField>();
            input.transform.SetParent(canvas.transform, false);
            var sender = canvas.AddComponent<DanMuSenderUGUI>();
            sender.DanMuInputField = input;
            // The frame runs DanMuSenderUGUI.Start while the manager is still disabled. Enabling
            // the manager afterwards lets its Start run on the next frame.
            Engine.Frame();
            manage.enabled = true;
            return sender;
        }

        [Fact]
        public void UguiSenderConnectsForTheRoomAndSendsItsInput()
        {
            LoginWebView.CookieDict = UsersManage.ParseCookie(SignIn("alice", "pw1"));
            var sender = Ugui();

            // useridInt 7001 is the signed-in account, so login has completed.
            Assert.True(Engine.RunUntil(() => sender.useridInt == 7001, 8));
            Engine.RunFor(0.2f);
            Engine.Type(sender.DanMuInputField.gameObject, "界面/发送");
            sender.Send();
            // The comment arrives in white with its slash intact.
            Assert.Equal(Color.white, WaitFor("界面/发送").txt.color);
        }

        [Fact]
        public void UguiSenderWithoutSignInOrServerThrowsNothing()
        {
            // Empty server list in the room page's server_config.
            Stub.Use(File.ReadAllText("data.json").Replace("[ { \"ip\": \"danmu.valdara.com\", \"port\": 8601 } ]", "[]"));
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // 没登录过，没有username
                Ugui();
                // 房间页的server_config里没有服务器
                LoginWebView.CookieDict = UsersManage.ParseCookie(SignIn("alice", "pw1"));
                Ugui();
                Engine.RunFor(1);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Any exception written to Console fails the test.
            Assert.DoesNotContain("Exception", output.ToString());
        }

        [Fact]
        public async Task SdkMessageRoundTripsThroughTheChatServerAndKeepLiveIsAnswered()
        {
            // stk from the second account's cookie authenticates the hand-built login request
            // below.
            var stk = UsersManage.ParseCookie(SignIn("bob", "pw2"))["stk"];
            var viewerIn = new TaskCompletionSource<bool>();
            var chat = new TaskCompletionSource<ChatMessage>();
            var keepLive = new TaskCompletionSource<BaseMessage>();
            var viewer = new ValdaraClient("danmu.valdara.com", 8601);
            viewer.OnReceiveMessageRaw = m =>
            {
                if (m.type == "loginres") viewerIn.TrySetResult(true);
                if (m.type == "chatmsg") chat.TrySetResult(new ChatMessage(m));
            };
            // KeepLiveSendInterval 1 makes a keeplive go out well within the five-second wait.
            var sender = new ValdaraClient("danmu.valdara.com", 8601) { KeepLiveSendInterval = 1, KeepLiveData = new KeepLiveData() };
            sender.OnReceiveMessageRaw = m =>
            {
                if (m.type == "keeplive") keepLive.TrySetResult(m);
            };
            await viewer.ConnectAsync(CancellationToken.None);
            // The viewer logs in through Login, while the sender sends its own loginreq with
            // username and stk.
            viewer.Login(2002);
            Assert.True(await viewerIn.Task.WaitAsync(TimeSpan.FromSeconds(5)));

            await sender.ConnectAsync(CancellationToken.None);
            sender.SendMsg(STTSerializer.Deserialize(new BaseMessage("", MsgType.ClientToServer), "type@=loginreq/roomid@=2002/username@=bob/stk@=" + stk + "/"));
            var say = new BaseMessage("chatmessage", MsgType.ClientToServer);
            say.Datas["content"] = "a/b";
            // Content with a slash must come back unchanged to the viewer.
            sender.SendMsg(say);

            var msg = await chat.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("a/b", msg.txt);
            Assert.Equal("鲍勃", msg.nn);
            Assert.Equal(7002, msg.uid);
            var live = await keepLive.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // The client stamps SendKeepLiveTime when it sends, and the server's reply carries a
            // positive tick.
            Assert.NotEqual(default(DateTime), sender.KeepLiveData.SendKeepLiveTime);
            Assert.True(new KeepLiveMessage(live).tick > 0);
            viewer.Close();
            sender.Close();
        }

        [Fact]
        public void SenderWithoutUsableCookieShowsExpiredLoginAndAsksToConnectFirst()
        {
            // 没有保存的账号
            Open(2001);
            Engine.Click(Go(SendPanel + "NeedSendDanmuDialog/OK"));
            // Without an account the mask reports expired login and stays up.
            Assert.True(Engine.RunUntil(() => Text(SendPanel + "ConnectingMask/Text") == "登录信息已过期，请注销后再登录...", 5));
            Assert.True(Go(SendPanel + "ConnectingMask").activeSelf);
            var msg = Chat("uid@=9101/nn@=路人甲/level@=12/rid@=2001/cid@=x/");
            DanMuSender.Instance.DanmuJuBao(msg);
            // Report and ban both refuse with the same tip while unconnected. The tip is cleared
            // in between, so the second assertion proves BlackUser set it again.
            Assert.Equal("请先连接弹幕发送服务器，之后可进行举报操作！", Tip);
            Go("/Canvas/Tips/Panel/Text").GetComponent<TextMeshProUGUI>().text = "";
            DanMuSender.Instance.BlackUser(msg, 60);
            Assert.Equal("请先连接弹幕发送服务器，之后可进行举报操作！", Tip);

            // cookie缺少键
            UsersManage.Instance.Add("uid=7001; username=alice");
            Open(2001);
            Engine.Click(Go(SendPanel + "NeedSendDanmuDialog/OK"));
            Assert.True(Engine.RunUntil(() => Text(SendPanel + "ConnectingMask/Text") == "登录信息已过期，请注销后再登录...", 5));
        }

        [Fact]
        public void SenderFindsServerThroughRoomInfoApiAndReconnectsAfterAnError()
        {
            UsersManage.Instance.Add(SignIn("alice", "pw1"));
            // 房间页没有server_config
            Open(2003);
            // Room 2003 still connects, with the server taken from the room info API.
            Connect();

            // 连接被拒：提示断开并不断重连，端口恢复后登录成功
            Open(2001);
            var sender = Go("/Canvas").GetComponent<DanMuSender>();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 and stopping again yields a free port that nothing listens on, so
            // connecting to it is refused.
            var refused = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // ip and port are private fields of DanMuSender, overwritten before the dialog starts
            // the connection.
            Field(sender, "ip", "127.0.0.1");
            Field(sender, "port", refused.ToString());
            Engine.Click(Go(SendPanel + "NeedSendDanmuDialog/OK"));
            Assert.True(Engine.RunUntil(() => Text(SendPanel + "ConnectingMask/Text") == "连接断开，似乎账号在其他设备登录，重新连接中...", 5));
            // Back to the chat server's port: a later reconnect attempt logs in and hides the
            // mask.
            Field(sender, "port", "8601");
            Assert.True(Engine.RunUntil(() => !Go(SendPanel + "ConnectingMask").activeSelf, 8));
        }

        static void Field(object o, string name, object value)
        {
            // Only non-public instance fields are searched. A wrong name makes GetField return
            // null, and the SetValue call then throws.
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
        }
    }
}
