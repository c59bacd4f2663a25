/*
 * Talks to the chat server over one TCP connection at a time. ConnectAsync opens the socket and
 * starts two workers. A background thread reads frames and passes each parsed message to
 * OnReceiveMessageRaw. A loop sends a keep-alive every KeepLiveSendInterval seconds. The client
 * field marks the live connection: Logout and Close clear it first, so the reader and the
 * keep-alive loop can tell a requested close from a dropped one, and only a dropped one is
 * reported through OnError.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Valdara.SDK.Messages;

namespace Valdara.SDK
{
    /// <summary>
    /// 弹幕服务器客户端
    /// </summary>
    public class ValdaraClient
    {
        readonly string host;
        readonly int port;
        /// <summary>
        /// Held for each whole frame written, so frames from callers, the keep-alive loop and
        /// Logout never interleave on the stream.
        /// </summary>
        readonly object sendLock = new object();
        /// <summary>
        /// 当前连接，Logout/Close时置空，接收线程据此判断是否为意外断开
        /// </summary>
        TcpClient client;
        int roomid;

        /// <summary>
        /// 在接收线程上调用，为null时丢弃消息
        /// </summary>
        public Action<BaseMessage> OnReceiveMessageRaw;
        public event EventHandler<ExceptionEventArgs> OnError;
        public KeepLiveData KeepLiveData;
        /// <summary>
        /// 保活消息的发送间隔(秒)
        /// </summary>
        public int KeepLiveSendInterval = 45;

        public ValdaraClient(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public bool IsConnected
        {
            get
            {
                var c = client;
                return c != null && c.Connected;
            }
        }

        public async Task ConnectAsync(CancellationToken token)
        {
            // A new TcpClient is made for each connect. If connecting fails, it is disposed,
            // OnError gets the Connect stage, and the exception is rethrown to the caller.
            var c = new TcpClient();
            try
            {
                await c.ConnectAsync(host, port, token);
            }
            catch (Exception e)
            {
                c.Dispose();
                Error(ExceptionState.Connect, e);
                throw;
            }
            // Set before the reader and keep-alive start, because both compare against it to know
            // whether their connection is still current.
            client = c;
            new Thread(() => Receive(c)) { IsBackground = true }.Start();
            var _ = KeepLive(c);
        }

        /// <summary>
        /// 登录房间
        /// </summary>
        public void Login(int roomid)
        {
            this.roomid = roomid;
            // Needs a prior ConnectAsync. Without a connection, Write throws on the null client,
            // and the failure goes to OnError as a Send error.
            SendMsg(new LoginRequest() { roomid = roomid });
        }

        /// <summary>
        /// 加入登录房间的分组
        /// </summary>
        public void JoinGroup(int gid)
        {
            SendMsg(new JoinGroupMessage() { rid = roomid, gid = gid });
        }

        public void SendMsg(BaseMessage msg)
        {
            // Packing happens outside the try, so a serializer exception reaches the caller. Write
            // failures are only reported through OnError and then swallowed.
            var data = ValdaraFrame.Pack(msg);
            try
            {
                Write(client, data);
            }
            catch (Exception e)
            {
                Error(ExceptionState.Send, e);
            }
        }

        /// <summary>
        /// 发送登出消息并断开，未连接时什么都不做
        /// </summary>
        public void Logout()
        {
            //先置空当前连接，服务器随后断开时接收线程不报错
            var c = Interlocked.Exchange(ref client, null);
            if (c == null)
            {
                return;
            }
            try
            {
                // A failed write is ignored, and the socket is closed either way.
                Write(c, ValdaraFrame.Pack(new LogoutMessage()));
            }
            catch
            {
            }
            c.Close();
        }

        public void Close()
        {
            // Does the same as Logout without the logout message. A second call finds null and
            // does nothing.
            var c = Interlocked.Exchange(ref client, null);
            if (c != null)
            {
                c.Close();
            }
        }

        void Write(TcpClient c, byte[] data)
        {
            lock (sendLock)
            {
                c.GetStream().Write(data, 0, data.Length);
            }
        }

        void Error(ExceptionState state, Exception e)
        {
            var handler = OnError;
            if (handler != null)
            {
                handler(this, new ExceptionEventArgs(state, e));
            }
        }

        void Receive(TcpClient c)
        {
            Exception error = null;
            // Bytes collect here until Unpack can cut out whole frames, and a partial frame waits
            // for the next read.
            var buffer = new List<byte>();
            var bytes = new byte[4096];
            try
            {
                var stream = c.GetStream();
                int n;
                // Read returns 0 when the server closes the stream, which ends the loop with error
                // still null.
                while ((n = stream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    buffer.AddRange(new ArraySegment<byte>(bytes, 0, n));
                    foreach (var text in ValdaraFrame.Unpack(buffer))
                    {
                        var handler = OnReceiveMessageRaw;
                        if (handler == null)
                        {
                            continue;
                        }
                        try
                        {
                            // Each text is parsed into a fresh ServerToClient message. A parse or
                            // handler exception is written to the console, and the reader keeps
                            // going.
                            handler(STTSerializer.Deserialize(new BaseMessage(string.Empty, MsgType.ServerToClient), text));
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            //Logout/Close已经置空了当前连接，则不是意外断开
            if (Interlocked.CompareExchange(ref client, null, c) != c)
            {
                return;
            }
            c.Close();
            // A remote close without an exception is reported as a SocketException with
            // ConnectionReset.
            Error(ExceptionState.Receive, error ?? new SocketException((int)SocketError.ConnectionReset));
        }

        async Task KeepLive(TcpClient c)
        {
            while (true)
            {
                await Task.Delay(KeepLiveSendInterval * 1000);
                // Ends once Logout, Close, a dropped connection or a newer ConnectAsync has
                // changed client. The check runs only after the delay, so the first keep-alive
                // goes out one full interval after connecting.
                if (client != c)
                {
                    return;
                }
                if (KeepLiveData != null)
                {
                    KeepLiveData.SendKeepLiveTime = DateTime.Now;
                }
                SendMsg(new KeepLiveMessage() { tick = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            }
        }
    }
}
