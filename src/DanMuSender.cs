/*
 * Sends chat messages to a room's chat server, reports or blocks the senders of received messages,
 * and shows the send cooldown and connection state on screen. Connect finds a server address with
 * GetServer, opens a client, then logs in from the first enabled user's cookies. Client callbacks
 * and the connect continuation only set flag fields or store a tip coroutine. Update, on the main
 * thread, turns those into UI changes, reconnects and the cooldown countdown. The first connect
 * waits until NeedSendDanmu has been called and Start's callback has supplied a room id.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using STT = Valdara.SDK.STTSerializer;
using Valdara.SDK;
using UnityEngine.Analytics;

[Obsolete("新的是SendersManage")]
public class DanMuSender : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static DanMuSender Instance;
    /// <summary>
    /// Its token is passed to every ConnectAsync call here and is cancelled in OnDestroy.
    /// </summary>
    readonly CancellationTokenSource cts = new CancellationTokenSource();

    public GameObject ConnectingMask;
    public GameObject DmSendBtnCDMask;
    public GameObject NeedSendDanmuDialog;
    public TMP_InputField DanMuInputField;

    /// <summary>
    /// Null until Connect has an address, and null again after Disconnect; DanmuJuBao and BlackUser
    /// check it before sending.
    /// </summary>
    ValdaraClient cc;


    string devid;
    public string userid;
    public int useridInt;//主播账号的uid

    public int gid;
    string roomid;


    bool needSendDanmu;//表示需要发送弹幕了，可以不用先连接弹幕服务器
    Valdara.SDK.Messages.ChatMessage lastJubaoTargetMsg;    //最后一次举报的目标消息

    /// <summary>
    /// Only one tip coroutine runs at a time: each new tip stops the previous one first.
    /// </summary>
    Coroutine preShowTipsWorker;
    /// <summary>
    /// Kept after the first login so the reconnect in Update can resend it on the same client.
    /// </summary>
    LoginRequest reqmsg;

    /// <summary>
    /// Filled by OnMsg; the next Update starts it and then clears it.
    /// </summary>
    System.Collections.IEnumerator runOnMainThreadTask;

    /// <summary>
    /// These four flags are set from the client's callbacks or the connect continuation, and Update
    /// clears each one once it is handled.
    /// </summary>
    bool needLoginErrorTrigger;
    bool errorTrigger;
    bool receiveErrorTrigger;
    bool loginSuccessTrigger;

    /// <summary>
    /// Set by a chatres reply and cleared by Update when the countdown reaches zero; _Send also
    /// waits on it.
    /// </summary>
    bool SendDanmuCDTrigger;
    /// <summary>
    /// Cooldown in seconds from the last chatres reply; it is 0 until one arrives.
    /// </summary>
    int cdTime;
    /// <summary>
    /// Time the countdown began; 0 means no countdown is running.
    /// </summary>
    float startCdTime;

    bool isCallConnect;//是否调用过连接了
    /// <summary>
    /// Registers the room id callback; the id is only stored here, and Update makes the first
    /// connect from it.
    /// </summary>
    private void Start()
    {
        Instance = this;

        DanmuCanvasManage.Instance.WhenRoomIdGeted = (roomid) =>
        {
            this.roomid = roomid.ToString();
        };
    }


    /// <summary>
    /// Captures the quoted, URL-escaped value of the server_config field in the room page.
    /// </summary>
    readonly Regex getServerConfigRegex = new Regex(@"server_config\"":\""([^\""]*)\""");
    /// <summary>
    /// Each match yields a quoted ip in group 1 and an all-digit port in group 2, so
    /// int.Parse(port) in Connect, which runs only once a server was found, does not fail.
    /// </summary>
    readonly Regex getIpPortRegex = new Regex(@"ip\"":\""([^\""]*)\"",\""port\"":\""(\d+)\""");
    /// <summary>
    /// Used by GetServer to choose one of several listed servers.
    /// </summary>
    System.Random r = new System.Random();
    string ip = string.Empty;
    string port = string.Empty;
    /// <summary>
    /// Hides the prompt dialog and arms the first connect, which Update starts once a room id is
    /// known.
    /// </summary>
    public void NeedSendDanmu()
    {
        NeedSendDanmuDialog.SetActive(false);
        NeedSendDanmuDialog.GetComponent<UITop>().ReShowUnderUI();
        needSendDanmu = true;
    }

    /// <summary>
    /// Sends the field text as one message, records it as a SendDM analytics event and clears the
    /// field.
    /// </summary>
    public void Send()
    {
        var msg = new ChatMessage(DanMuInputField.text, devid, userid);
        cc.SendMsg(msg);
        var eventName = "SendDM";
        var eventData = new Dictionary<string, object>();
        eventData.Add("userid", userid);
        eventData.Add("ctn", DanMuInputField.text);
        Analytics.CustomEvent(eventName, eventData);
        DanMuInputField.text = string.Empty;
    }
    /// <summary>
    /// Sends `times` numbered copies of the field text through _Send and logs a single SendDM event
    /// that includes the count.
    /// </summary>
    public void Send(int times)
    {
        var eventName = "SendDM";
        var eventData = new Dictionary<string, object>();
        eventData.Add("userid", userid);
        // Logged before StartCoroutine, which runs _Send up to its first yield at once and so
        // clears the field.
        eventData.Add("ctn", DanMuInputField.text);
        eventData.Add("times", times);
        Analytics.CustomEvent(eventName, eventData);
        StartCoroutine(_Send(times));
    }
    System.Collections.IEnumerator _Send(int times)
    {
        var ctn = DanMuInputField.text;
        DanMuInputField.text = string.Empty;
        for (int i = 1; i <= times; i++)
        {
            // Appends the index to each copy, e.g. "hi" with times 3 sends "hi1", "hi2", "hi3".
            var msg = new ChatMessage(ctn + i.ToString(), devid, userid);
            cc.SendMsg(msg);
            // Waits cdTime seconds, or 1 second while no cooldown is known yet.
            yield return new WaitForSeconds(cdTime == 0 ? 1 : cdTime);

            // Polls the cooldown flag for at most 3 s (30 × 0.1 s), so the next copy waits for
            // Update to end the countdown.
            for (int _ = 0; _ < 30; _++)
            {
                if (SendDanmuCDTrigger)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Sends a report for msg, identified by its room id and message cid, and logs a JuBaoDM event;
    /// without a connected client it shows a tip instead.
    /// </summary>
    public void DanmuJuBao(Valdara.SDK.Messages.ChatMessage msg)
    {
        if (cc != null && cc.IsConnected)
        {
            // The chatmsgrep reply handled in OnMsg names this message's sender, so the message
            // must be stored before sending.
            lastJubaoTargetMsg = msg;
            var req = new Chatmsgrep(userid, msg.rid.ToString(), msg.cid);
            cc.SendMsg(req);
            var eventName = "JuBaoDM";
            var eventData = new Dictionary<string, object>();
            eventData.Add("SenderUid", userid);
            eventData.Add("targetUid", msg.uid);
            Analytics.CustomEvent(eventName, eventData);
        }
        else
        {
            if (preShowTipsWorker != null)
            {
                StopCoroutine(preShowTipsWorker);
            }
            preShowTipsWorker = StartCoroutine(TipsManage.Instance.ShowTipsMsg("请先连接弹幕发送服务器，之后可进行举报操作！", 4));
        }
    }



    /// <summary>
    /// Asks the server to block msg's sender in that room for limitTime seconds, with this user
    /// recorded as the one blocking.
    /// </summary>
    public void BlackUser(Valdara.SDK.Messages.ChatMessage msg, int limitTime)
    {
        if (cc != null && cc.IsConnected)
        {
            lastJubaoTargetMsg = msg;
            var req = new NewBlackReq(msg.uid.ToString(), userid, msg.rid.ToString(), limitTime);
            cc.SendMsg(req);
        }
        else
        {
            if (preShowTipsWorker != null)
            {
                StopCoroutine(preShowTipsWorker);
            }
            preShowTipsWorker = StartCoroutine(TipsManage.Instance.ShowTipsMsg("请先连接弹幕发送服务器，之后可进行举报操作！", 4));
        }
    }





    /// <summary>
    /// Cancels any pending connect and logs out the current client, if there is one.
    /// </summary>
    void OnDestroy()
    {
        cts.Cancel();
        if (cc != null)
        {
            cc.Logout();
        }
    }

    /// <summary>
    /// Coroutine that resolves the server, creates a fresh client and starts an asynchronous
    /// connect; its continuation logs in.
    /// </summary>
    public System.Collections.IEnumerator Connect(string roomId)
    {
        // The server address is fetched once and reused on reconnects; a failed lookup leaves ip
        // empty and counts as a connect error, so Update connects again.
        if (string.IsNullOrEmpty(ip))
        {
            yield return GetServer(roomId, (_ip, _port) =>
            {
                ip = _ip;
                port = _port;
            });
        }
        if (string.IsNullOrEmpty(ip))
        {
            errorTrigger = true;
            yield break;
        }

        // Each call makes a new client; the error path in Update calls Disconnect on the old one
        // first.
        cc = new ValdaraClient(ip, int.Parse(port));
        cc.OnError += OnError;

        // The continuation runs after a 1 s delay whether ConnectAsync succeeded, failed or was
        // cancelled, on a thread-pool thread, so it only sets fields and sends.
        cc.ConnectAsync(cts.Token).ContinueWith(_ => Task.Delay(new TimeSpan(0, 0, 1))).Unwrap().ContinueWith(_2 =>
        {
            // Login data comes from the first enabled user's cookies; an empty cookie set, a
            // missing key or a non-numeric uid each set needLoginErrorTrigger.
            var info = UsersManage.Instance.GetFirstEnableUser();
            if (info.CookieDict.Count == 0)
            {
                print("login Fail!!!!! No Cookie");
                needLoginErrorTrigger = true;
                return;
            }
            else
            {
                try
                {
                    this.devid = info.CookieDict["devid"];
                    this.userid = info.CookieDict["uid"];
                    this.useridInt = int.Parse(userid);
                    reqmsg = new LoginRequest(roomId, info.CookieDict["username"], info.CookieDict["devid"], info.CookieDict["biz"]
                                , info.CookieDict["stk"], info.CookieDict["ltkid"]);
                }
                catch
                {
                    print("login Fail!!!!! Cookie Error");
                    needLoginErrorTrigger = true;
                    return;
                }
            }
            // The handler is attached before the login request is sent, so a fast reply is not
            // dropped.
            cc.OnReceiveMessageRaw = OnMsg;
            cc.SendMsg(reqmsg);
        });
    }

    /// <summary>
    /// Logs out, closes and drops the client so later calls see no connection; calling it again
    /// does nothing.
    /// </summary>
    public void Disconnect()
    {
        if (cc != null)
        {
            cc.Logout();
            cc.Close();
            cc = null;
        }
    }

    /// <summary>
    /// Handles raw server messages by type and only sets fields or queues a tip, leaving UI work to
    /// Update.
    /// </summary>
    private void OnMsg(Valdara.SDK.BaseMessage args)
    {
        //登录失败了
        if (args.type == "error")
        { // 4202 回应登录失败，4202
            // Code 4202 is only logged; any other error sets receiveErrorTrigger, which makes
            // Update log in again.
            if (args.Datas["code"].ToString() == "4202")
            {
                print("登录信息过期，需要再次登录");
            }
            else
            {
                receiveErrorTrigger = true;
            }

        }
        //登录成功
        else if (args.type == "loginres")
        {
            loginSuccessTrigger = true;
        }
        //加入组 消息回应
        else if (args.type == "setmsggroup")
        {
            var rep = new SetMsgGroupMessage(args);
            this.gid = rep.gid;
        }
        //弹幕回应
        else if (args.type == "chatres")
        {
            var rep = new ChatMessageRes(args);//chatres
            // This cooldown length drives both the button mask in Update and the pacing in _Send.
            this.cdTime = rep.cd;
            SendDanmuCDTrigger = true;
        }
        else if (args.type == "chatmsgrep")
        {
            var rep = new ChatmsgrepRet(args);
            // A state of 1 means success; a missing state reads as 0 and counts as a failure.
            if (rep.state == 1)
            {
                runOnMainThreadTask = TipsManage.Instance.ShowTipsMsg("已成功举报此人:" + lastJubaoTargetMsg.nn, 3);
            }
            else if (lastJubaoTargetMsg.level == 0)
            {
                // When a report fails against a level 0 sender, that nickname is added to the
                // filter list.
                runOnMainThreadTask = TipsManage.Instance.ShowTipsMsg("此账号0级特殊无法举报，现已加入屏蔽人列表", 3);
                FilterTargetDanmuSetting.AddFilterUser(lastJubaoTargetMsg.nn);
            }
            else
            {
                runOnMainThreadTask = TipsManage.Instance.ShowTipsMsg("举报此人失败", 3);
            }
        }

        return;
    }

    /// <summary>
    /// Any client exception only sets errorTrigger; Update then disconnects and runs Connect again.
    /// </summary>
    private void OnError(object sender, Valdara.SDK.ExceptionEventArgs args)
    {
        errorTrigger = true;
    }

    private void Update()
    {
        // The tip queued by OnMsg is started here, because coroutines can only be started on the
        // main thread.
        if (runOnMainThreadTask != null)
        {
            if (preShowTipsWorker != null)
            {
                StopCoroutine(preShowTipsWorker);
            }
            preShowTipsWorker = StartCoroutine(runOnMainThreadTask);

            runOnMainThreadTask = null;
        }


        if (SendDanmuCDTrigger)
        {
            if (startCdTime == 0)
            {
                startCdTime = Time.realtimeSinceStartup;
                DmSendBtnCDMask.SetActive(true);
                DmSendBtnCDMask.GetComponentInChildren<TextMeshProUGUI>().text = cdTime.ToString();
            }
            else
            {
                // Whole seconds left, e.g. cd 3 started at 10.2 s reads 3 until 11.2 s, 2, 1, then
                // 0 at 13.2 s (or less after cd 0 or a long frame), which hides the mask and clears
                // the trigger.
                var remainTime = cdTime - (int)(Time.realtimeSinceStartup - startCdTime);
                if (remainTime < cdTime)
                {
                    DmSendBtnCDMask.GetComponentInChildren<TextMeshProUGUI>().text = remainTime.ToString();
                    if (remainTime <= 0)
                    {
                        DmSendBtnCDMask.SetActive(false);
                        SendDanmuCDTrigger = false;
                        startCdTime = 0;
                    }
                }
            }
        }

        // An expired login only disconnects and leaves the mask shown; no reconnect follows.
        if (needLoginErrorTrigger)
        {
            ConnectingMask.SetActive(true);
            ConnectingMask.GetComponentInChildren<TextMeshProUGUI>().text = "登录信息已过期，请注销后再登录...";
            Disconnect();
            needLoginErrorTrigger = false;
        }
        // Reconnects through Connect, which reuses the cached address, so a new lookup happens
        // only if none succeeded before.
        if (errorTrigger)
        {
            ConnectingMask.SetActive(true);
            ConnectingMask.GetComponentInChildren<TextMeshProUGUI>().text = "连接断开，似乎账号在其他设备登录，重新连接中...";
            Disconnect();
            StartCoroutine(Connect(roomid));
            errorTrigger = false;
        }
        if (receiveErrorTrigger)
        {
            ConnectingMask.SetActive(true);
            ConnectingMask.GetComponentInChildren<TextMeshProUGUI>().text = "似乎账号在其他设备登录，重新连接中...";



            // Logs in again on the existing client with the stored reqmsg. The handler is detached
            // until 1 s after the reconnect, then reattached just before the request is sent.
            try
            {
                cc.OnReceiveMessageRaw = null;
                cc.Logout();
                cc.ConnectAsync(cts.Token).ContinueWith(_ => Task.Delay(new TimeSpan(0, 0, 1))).Unwrap().ContinueWith(_2 =>
                {
                    cc.OnReceiveMessageRaw = OnMsg;
                    cc.SendMsg(reqmsg);
                });
            }
            catch
            {
                ConnectingMask.GetComponentInChildren<TextMeshProUGUI>().text = "多次连接后还是无法连接...";
            }
            receiveErrorTrigger = false;
        }
        // Hides the connecting mask once loginres has arrived.
        if (loginSuccessTrigger)
        {
            ConnectingMask.SetActive(false);
            ConnectingMask.GetComponent<UITop>().ReShowUnderUI();
            loginSuccessTrigger = false;
        }
        //登录成功，并且参数收到后的自动连接打开弹幕发送服务器
        if ((!isCallConnect) && needSendDanmu && !string.IsNullOrEmpty(roomid))
        {
            // isCallConnect stays true, so this automatic connect happens once; later reconnects
            // come only from the error branches.
            isCallConnect = true;
            StartCoroutine(Connect(roomid));
        }
    }


    /// <summary>
    /// 获取指定房间号的 服务器地址
    /// </summary>
    /// <param name="roomid">房间号</param>
    System.Collections.IEnumerator GetServer(string roomid, Action<string, string> IpPortGet)
    {
        // Reads the room page, takes the server_config value, URL-unescapes it and picks an
        // ip/port pair. If the page has no such field, it queries the room info API and searches
        // its raw reply for the same pairs. On a request error or when nothing matches, IpPortGet
        // is never called.
        string url = "https://www.valdara.com/" + roomid;
        var req = UnityWebRequest.Get(url);
        yield return req.Send();

        if (req.isError)
        {
            print(req.error);
        }
        else
        {
            string html = req.downloadHandler.text;
            var m = getServerConfigRegex.Match(html);
            if (m.Success)
            {
                var servers = WWW.UnEscapeURL(m.Groups[1].Value);
                var matches = getIpPortRegex.Matches(servers);
                // Picks one listed server at random; with no matches no server is found.
                if (matches.Count > 0)
                {
                    // Next() is never negative, so the remainder is a valid index, e.g. 7 % 3
                    // picks the second of three servers.
                    var randomServe = r.Next() % matches.Count;
                    var server = matches[randomServe].Groups[1].Value;
                    var port = matches[randomServe].Groups[2].Value;
                    IpPortGet(server, port);
                }
            }
            else
            {
                url = $"https://apiv2.douyucdn.cn/live/room/info/{roomid}?client_sys={"android"}";
                req.Dispose();
                req = UnityWebRequest.Get(url);
                yield return req.Send();
                if (req.isError)
                {
                    print(req.error);
                    req.Dispose();
                    yield break;
                }
                html = req.downloadHandler.text;

                var mc = getIpPortRegex.Matches(html);
                if (mc.Count > 0)
                {
                    var randomServe = r.Next() % mc.Count;
                    var server = mc[randomServe].Groups[1].Value;
                    var port = mc[randomServe].Groups[2].Value;
                    IpPortGet(server, port);
                }
            }
        }
        req.Dispose();
    }
    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, as text; Convert.ToInt64 rounds rather than
    /// truncates, e.g. 90.6 s gives "91".
    /// </summary>
    public static string GetTimeStamp()
    {
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }

    /// <summary>
    /// Lowercase hex MD5 of the input's ASCII bytes, always 32 characters; non-ASCII characters are
    /// hashed as '?'.
    /// </summary>
    public static string CreateMD5Hash(string input)
    {
        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            var inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            var hashBytes = md5.ComputeHash(inputBytes);

            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Login message parsed from a key@=value/ string. rt is the current timestamp and vk the MD5
    /// of rt, the fixed key string and devid, so vk changes with every second.
    /// </summary>
    public class LoginRequest : Valdara.SDK.BaseMessage
    {
        public LoginRequest(string roomId, string un, string devid, string biz, string stk, string ltkid) : base("loginreq", MsgType.ClientToServer)
        {
            var rt = GetTimeStamp();
            var vk = CreateMD5Hash(rt + "YOUR_LOGIN_KEY" + devid);
            Datas = STT.Deserialize($"type@=loginreq/username@={un}" +
                $"/ct@=0/password@=/roomid@={roomId}/devid@={devid}" +
                $"/rt@={rt}/vk@={vk}/ver@=20150929/aver@=2017012111/biz@={biz}/stk@={stk}/ltkid@={ltkid}/");
        }
    }

    /// <summary>
    /// Outgoing chat line; Send passes devid as dy and the user id as sender.
    /// </summary>
    public class ChatMessage : Valdara.SDK.BaseMessage
    {
        public ChatMessage(string ctn, string dy, string sender) : base("chatmessage", MsgType.ClientToServer)
        {
            // The content is set after parsing, so the serializer escapes any '/' or '@' in it.
            Datas = STT.Deserialize($"type@=chatmessage/content@=/col@=0/dy@={dy}/sender@={sender}/pid@=/ifs@=0/nc@=0/rev@=0/");
            Datas["content"] = ctn;
        }
    }

    /// <summary>
    /// 加入组返回值
    /// </summary>
    public class SetMsgGroupMessage : Valdara.SDK.BaseMessage
    {
        /// <summary>
        /// Wraps a received setmsggroup message so its fields can be read; rid and gid fall back to
        /// 0 when absent.
        /// </summary>
        public SetMsgGroupMessage(BaseMessage msg) : base(msg)
        {

        }
        /// <summary>
        /// 返回房间ID
        /// </summary>
        public int rid { get { return GetValue("rid", 0); } }

        /// <summary>
        /// 返回分组ID
        /// </summary>
        public int gid { get { return GetValue("gid", 0); } }
    }

    /// <summary>
    /// 弹幕返回值
    /// </summary>
    public class ChatMessageRes : Valdara.SDK.BaseMessage
    {
        public const string TYPE = "chatres";
        public ChatMessageRes(BaseMessage msg) : base(msg)
        {

        }
        /// <summary>
        /// cd falls back to 3 seconds when the reply carries none.
        /// </summary>
        public int cd { get { return GetValue("cd", 3); } }

    }

    public class Chatmsgrep : Valdara.SDK.BaseMessage
    {
        public Chatmsgrep(string suid, string rid, string chatmsgid) : base("chatmsgrep", MsgType.ClientToServer)
        {
            // All values are strings, and rept is always "0".
            Datas = new Dictionary<string, object>()
            {
                { "type","chatmsgrep" },//消息类型
                {"suid",suid },//举报用户
                {"rid",rid },
                {"chatmsgid",chatmsgid },//弹幕消息ID
                { "rept","0" },
            };

        }
    }
    public class ChatmsgrepRet : Valdara.SDK.BaseMessage
    {
        public const string TYPE = "chatmsgrep";

        public ChatmsgrepRet(BaseMessage msg) : base(msg)
        {
        }
        /// <summary>
        /// state falls back to 0, which OnMsg treats as a failed report.
        /// </summary>
        public int state { get { return GetValue("state", 0); } }
    }

    /// <summary>
    /// 设置拉黑发往服务器
    /// </summary>
    public class NewBlackReq : Valdara.SDK.BaseMessage
    {
        /// <summary>
        /// limittime defaults to 86400 s (24 × 60 × 60), though BlackUser always passes its own
        /// value; otype and blacktype are fixed at 1.
        /// </summary>
        public NewBlackReq(string uid, string oid, string rid, int limittime = 24 * 60 * 60) : base("newblackreq", MsgType.ClientToServer)
        {
            Datas = new Dictionary<string, object>()
            {
                { "type","newblackreq" },
                {"uid",uid },//被禁用户
                {"oid",oid },//发起用户
                {"otype",1 },
                {"rid",rid },
                {"blacktype",1 },//拉黑类型    1    0=不接受弹幕    1=不在小窗口中显示
                {"limittime",limittime },//单位秒
                {"reason",string.Empty },
            };

        }
    }
}
