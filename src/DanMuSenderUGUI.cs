/*
 * Sends chat messages from a UGUI input field to a room's chat server. Start registers a room id
 * callback only when a username cookie exists, and that callback runs Connect. Connect looks up
 * the server with GetServer, opens a client and, after a 1 s delay, logs in from LoginWebView
 * cookies. Client exceptions are only printed, while an error reply other than code 4202 makes
 * OnMsg log in again on the same client. Apart from reading the input field, nothing here changes
 * the UI.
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

public class DanMuSenderUGUI : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static DanMuSenderUGUI Instance;

    public InputField DanMuInputField;

    ValdaraClient cc;

    string devid;
    public string userid;
    public int useridInt;//主播账号的uid
    /// <summary>
    /// Built in Connect's continuation and resent by OnMsg when it logs in again.
    /// </summary>
    LoginRequest reqmsg;
    /// <summary>
    /// Passed to every ConnectAsync call here and cancelled in OnDestroy.
    /// </summary>
    readonly CancellationTokenSource cts = new CancellationTokenSource();

    private void Start()
    {
        Instance = this;

        // Connects only if a username cookie exists; a user who never signed in has none.
        if (LoginWebView.CookieDict.ContainsKey("username") && !string.IsNullOrEmpty(LoginWebView.CookieDict["username"]))
        {
            DanmuCanvasManage.Instance.WhenRoomIdGeted = (roomid) =>
            {
                StartCoroutine(Connect(roomid.ToString()));
            };
        }

    }

    readonly Regex getServerConfigRegex = new Regex(@"server_config\"":\""([^\""]*)\""");
    readonly Regex getIpPortRegex = new Regex(@"ip\"":\""([^\""]*)\"",\""port\"":\""(\d+)\""");
    System.Random r = new System.Random();
    /// <summary>
    /// Prints the serialized message, then sends it if a client exists; the field is not cleared.
    /// </summary>
    public void Send()
    {
        var msg = new ChatMessage(DanMuInputField.text, devid, userid);
        print(STT.Serialize(msg));
        // No client exists before a connect has found the server, e.g. without a login cookie.
        if (cc != null)
        {
            cc.SendMsg(msg);
        }

    }

    void OnDestroy()
    {
        print("destory");
        cts.Cancel();
        if (cc != null)
        {
            cc.Logout();
        }
    }


    public System.Collections.IEnumerator Connect(string roomId)
    {
        string ip = string.Empty;
        string port = string.Empty;
        // Looks up the server on every connect; if nothing is found port stays empty and no client
        // is made.
        yield return GetServer(roomId, (_ip, _port) =>
        {
            ip = _ip;
            port = _port;
        });

        print(ip + "   " + port);
        if (string.IsNullOrEmpty(port))
        {
            yield break;
        }
        cc = new ValdaraClient(ip, int.Parse(port));
        cc.OnError += OnError;


        // The continuation runs 1 s after ConnectAsync ends, whatever its outcome, on a
        // thread-pool thread.
        cc.ConnectAsync(cts.Token).ContinueWith(_ => Task.Delay(new TimeSpan(0, 0, 1))).Unwrap().ContinueWith(_2 =>
        {
            // With cookies present it refreshes devid, userid and reqmsg; then it attaches OnMsg
            // and sends reqmsg either way.
            if (LoginWebView.CookieDict.Count == 0)
            {
                print("login Fail!!!!! No Cookie");
            }
            else
            {
                this.devid = LoginWebView.CookieDict["devid"];
                this.userid = LoginWebView.CookieDict["uid"];
                this.useridInt = int.Parse(userid);
                reqmsg = new LoginRequest(roomId, LoginWebView.CookieDict["username"], LoginWebView.CookieDict["devid"], LoginWebView.CookieDict["biz"]
                            , LoginWebView.CookieDict["stk"], LoginWebView.CookieDict["ltkid"]);
            }

            cc.OnReceiveMessageRaw = OnMsg;
            cc.SendMsg(reqmsg);
        });
    }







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
    /// On an error reply other than code 4202 it logs out, reconnects the same client and blocks
    /// until the connect finishes before resending reqmsg; every message body is printed.
    /// </summary>
    private void OnMsg(Valdara.SDK.BaseMessage args)
    {
        if (args.type == "error")
        { // 4202 回应登录失败，4202
            if (args.Datas["code"].ToString() == "4202")
            {
                print("登录信息过期，需要再次登录");

            }
            else
            {
                cc.OnReceiveMessageRaw = null;
                cc.Logout();
                cc.ConnectAsync(cts.Token).Wait();
                cc.OnReceiveMessageRaw = OnMsg;
                cc.SendMsg(reqmsg);
            }
        }
        print(args.MessageBody);
    }

    /// <summary>
    /// Only prints the state and the exception; no reconnect follows.
    /// </summary>
    private void OnError(object sender, Valdara.SDK.ExceptionEventArgs args)
    {
        print(args.State);
        print(args.Error.ToString());
    }


    /// <summary>
    /// 获取指定房间号的 服务器地址
    /// </summary>
    /// <param name="roomid">房间号</param>
    System.Collections.IEnumerator GetServer(string roomid, Action<string, string> IpPortGet)
    {
        // Reads only the room page's server_config, with no second request; a request error or no
        // match leaves IpPortGet uncalled.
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
                // A config with no ip/port pairs gives no server, as a page without one does.
                if (matches.Count > 0)
                {
                    // Next() is never negative, so the remainder is always a valid index.
                    var randomServe = r.Next() % matches.Count;
                    var server = matches[randomServe].Groups[1].Value;
                    var port = matches[randomServe].Groups[2].Value;
                    IpPortGet(server, port);
                }
            }
        }
        req.Dispose();
    }
    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, as text, rounded by Convert.ToInt64.
    /// </summary>
    public static string GetTimeStamp()
    {
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }

    /// <summary>
    /// Lowercase 32-character hex MD5 of the input's ASCII bytes.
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
    /// Login fields parsed from a key@=value/ string, with vk the MD5 of rt, the fixed key string
    /// and devid.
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
    /// Outgoing chat line, with devid as dy and the user id as sender.
    /// </summary>
    public class ChatMessage : Valdara.SDK.BaseMessage
    {
        public ChatMessage(string ctn, string dy, string sender) : base("chatmessage", MsgType.ClientToServer)
        {
            Datas = STT.Deserialize($"type@=chatmessage/content@=/col@=0/dy@={dy}/sender@={sender}/pid@=/ifs@=0/nc@=0/rev@=0/");
            Datas["content"] = ctn;
        }
    }
}
