// Stands in for the app's chat (danmu) server: frames of STT text (ValdaraFrame) over TCP on 127.0.0.1:8601.
using System.Net;
using System.Net.Sockets;
using Valdara.SDK;

namespace Valdara.Server;

sealed class ChatServer : IDisposable
{
    readonly StubData data;
    readonly Dictionary<string, string> tokens;
    readonly TcpListener listener = new(IPAddress.Loopback, 8601);
    readonly CancellationTokenSource cts = new();
    readonly List<Client> clients = new();
    readonly HashSet<(int room, string cid)> said = new();

    class Client
    {
        public TcpClient Tcp;
        public int Room;
        public int Gid;
        public StubData.Account Account; // null for a viewer
    }

    public ChatServer(StubData data, Dictionary<string, string> tokens)
    {
        this.data = data;
        this.tokens = tokens;
        listener.Start();
        _ = Accept();
        if (data.ChatInterval > 0)
            _ = Chatter();
    }

    public void Dispose()
    {
        cts.Cancel();
        listener.Stop();
        lock (clients)
            clients.ForEach(c => c.Tcp.Close());
    }

    async Task Accept()
    {
        while (!cts.IsCancellationRequested)
        {
            TcpClient tcp;
            try { tcp = await listener.AcceptTcpClientAsync(cts.Token); }
            catch { return; }
            var c = new Client { Tcp = tcp };
            lock (clients) clients.Add(c);
            _ = Task.Run(() => Serve(c));
        }
    }

    async Task Serve(Client c)
    {
        var buffer = new List<byte>();
        var bytes = new byte[4096];
        try
        {
            var stream = c.Tcp.GetStream();
            int n;
            while ((n = await stream.ReadAsync(bytes, cts.Token)) > 0)
            {
                buffer.AddRange(bytes.Take(n));
                foreach (var text in ValdaraFrame.Unpack(buffer))
                    if (!Handle(c, Flat(text)))
                        return;
            }
        }
        catch { }
        finally
        {
            lock (clients) clients.Remove(c);
            c.Tcp.Close();
        }
    }

    /// <summary>Answers one client message; false ends the client (logout).</summary>
    bool Handle(Client c, Dictionary<string, object> m)
    {
        switch (Get(m, "type"))
        {
            case "loginreq":
                c.Room = Int(m, "roomid");
                var username = Get(m, "username");
                if (username == "")
                {
                    Send(c, Msg("loginres", ("roomgroup", 1)));
                    break;
                }
                var account = data.Accounts.Find(a => a.Username == username);
                string stk;
                lock (tokens) tokens.TryGetValue(username, out stk);
                if (account == null || stk == null || stk != Get(m, "stk"))
                {
                    Send(c, Msg("error", ("code", 4202)));
                    break;
                }
                c.Account = account;
                Send(c, Msg("loginres", ("userid", account.Uid), ("roomgroup", 2), ("username", account.Username), ("nickname", account.Nickname)));
                Send(c, Msg("setmsggroup", ("rid", c.Room), ("gid", data.FindRoom(c.Room)?.Gid ?? 1)));
                break;
            case "joingroup":
                c.Gid = Int(m, "gid");
                break;
            case "keeplive":
                Send(c, Msg("keeplive", ("tick", Get(m, "tick"))));
                break;
            case "chatmessage":
                if (c.Account == null)
                    break;
                Say(c.Room, new StubData.ChatLine { Uid = c.Account.Uid, Nn = c.Account.Nickname, Level = c.Account.Level, Col = Int(m, "col"), Txt = Get(m, "content") });
                Send(c, Msg("chatres", ("cd", data.ChatCooldown)));
                break;
            case "chatmsgrep":
                bool found;
                lock (said) found = said.Contains((Int(m, "rid"), Get(m, "chatmsgid")));
                Send(c, Msg("chatmsgrep", ("state", found ? 1 : 0)));
                break;
            case "newblackreq":
                if (c.Account == null)
                    break;
                var rid = Int(m, "rid");
                Broadcast(rid, Msg("newblackres", ("rid", rid), ("uid", Get(m, "uid")), ("oid", Get(m, "oid")),
                    ("dnic", Nickname(Int(m, "uid"))), ("snic", c.Account.Nickname)));
                break;
            case "logout":
                return false;
        }
        return true;
    }

    /// <summary>Each chatInterval seconds, every room with chat lines says its next one.</summary>
    async Task Chatter()
    {
        for (int i = 0; ; i++)
        {
            try { await Task.Delay(TimeSpan.FromSeconds(data.ChatInterval), cts.Token); }
            catch { return; }
            foreach (var r in data.Rooms.Where(r => r.Chat.Count > 0))
            {
                Say(r.Id, r.Chat[i % r.Chat.Count]);
            }
        }
    }

    void Say(int room, StubData.ChatLine line)
    {
        var cid = Guid.NewGuid().ToString("N");
        lock (said) said.Add((room, cid));
        Broadcast(room, Msg("chatmsg", ("rid", room), ("gid", data.FindRoom(room)?.Gid ?? 1), ("uid", line.Uid), ("nn", line.Nn),
            ("level", line.Level), ("cid", cid), ("txt", line.Txt), ("col", line.Col), ("bnn", line.Bnn), ("bl", line.Bl)));
    }

    string Nickname(int uid) =>
        data.Accounts.Find(a => a.Uid == uid)?.Nickname
        ?? data.Rooms.SelectMany(r => r.Chat).FirstOrDefault(l => l.Uid == uid)?.Nn ?? "";

    void Broadcast(int room, BaseMessage msg)
    {
        Client[] inRoom;
        lock (clients) inRoom = clients.Where(c => c.Room == room).ToArray();
        foreach (var c in inRoom)
            Send(c, msg);
    }

    static void Send(Client c, BaseMessage msg)
    {
        var frame = ValdaraFrame.Pack(msg);
        try
        {
            lock (c) c.Tcp.GetStream().Write(frame);
        }
        catch { }
    }

    static BaseMessage Msg(string type, params (string key, object value)[] fields)
    {
        var msg = new BaseMessage(type, MsgType.ServerToClient);
        foreach (var (key, value) in fields)
            msg.Datas[key] = value;
        return msg;
    }

    /// <summary>A client's message read flat, each value unescaped once, so a '@' in a comment stays text.</summary>
    static Dictionary<string, object> Flat(string text)
    {
        var m = new Dictionary<string, object>();
        foreach (var kv in text.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split("@=", 2)))
            m.TryAdd(kv[0], kv.Length > 1 ? kv[1].ParamDecode() : "");
        return m;
    }

    static string Get(Dictionary<string, object> m, string key) => m.TryGetValue(key, out var v) ? v.ToString() : "";
    static int Int(Dictionary<string, object> m, string key) => int.TryParse(Get(m, key), out var v) ? v : 0;
}
