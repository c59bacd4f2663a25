/*
 * Tests the SDK from the text codec up to the socket: STT escaping and parsing into typed
 * messages, packing strings into frames and cutting them back out of a growing byte buffer, a
 * client reading frames that arrive in odd-sized pieces from a loopback server, connect errors,
 * and the SDK's bounded queue. Parse wraps an STT string in a server-to-client BaseMessage so
 * typed message classes can be built from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Valdara.SDK;
using Valdara.SDK.Messages;
using Xunit;

namespace Valdara.Tests
{
    public class SdkTests
    {
        static BaseMessage Parse(string stt)
        {
            return STTSerializer.Deserialize(new BaseMessage(string.Empty, MsgType.ServerToClient), stt);
        }

        [Fact]
        public void SttEscapesNestsAndReadsTypedFields()
        {
            // Values holding "/" and a nested dictionary must survive a round trip, and the nested
            // value must come back as a Dictionary.
            var sent = new Dictionary<string, object> { { "txt", "a/b" }, { "list", new Dictionary<string, object> { { "a", "x/y" }, { "b", "" } } } };
            var back = STTSerializer.Deserialize(STTSerializer.Serialize(sent));
            Assert.Equal("a/b", back["txt"]);
            Assert.Equal(sent["list"], Assert.IsType<Dictionary<string, object>>(back["list"]));
            // Escaping maps "/" to @S and "@" to @A; decoding is a single pass, so @AS becomes @S
            // and is not decoded again.
            Assert.Equal("a@Sb@Ac", "a/b@c".ParamEncode());
            Assert.Equal("@S", "@AS".ParamDecode());

            // Duplicate keys keep their first value, a key with no @= gets an empty string, and
            // keys keep the order they first appear in.
            var first = STTSerializer.Deserialize("a@=/b/a@=2/c@=3/c@=4/");
            Assert.Equal(new[] { "a", "b", "c" }, first.Keys);
            Assert.Equal(new object[] { "", "", "3" }, first.Values);

            var msg = new ChatMessage(Parse("type@=chatmsg/uid@=12/nn@=x/txt@=hi@Syou/level@=abc/col@=2/"));
            Assert.Equal("chatmsg", msg.type);
            Assert.Equal(12, msg.uid);
            Assert.Equal("hi/you", msg.txt);
            // An unparsable number reads as 0, and a missing rg defaults to 1.
            Assert.Equal(0, msg.level);
            Assert.Equal(2, msg.col);
            Assert.Equal(1, msg.rg);
            Assert.Equal("甲@乙", new ChatMessage(Parse("txt@=甲@A乙/")).txt);
            // sessionid is read as a long, so values past the int range survive.
            Assert.Equal(4294967296L, new LoginResponse(Parse("sessionid@=4294967296/")).sessionid);
        }

        [Fact]
        public void FramesPackAndCutAcrossSplitsAndJoins()
        {
            var frame = ValdaraFrame.Pack(new BaseMessage("x", MsgType.ClientToServer));
            // The expected frame is a 12-byte header, then the UTF-8 STT text, then a closing zero
            // byte.
            var expected = new byte[] { 17, 0, 0, 0, 17, 0, 0, 0, 0xB1, 0x02, 0, 0 }
                .Concat(Encoding.UTF8.GetBytes("type@=x/")).Concat(new byte[] { 0 });
            Assert.Equal(expected, frame);

            var third = ValdaraFrame.Pack(new BaseMessage("三", MsgType.ServerToClient));
            // Unpack removes whole frames from the list and leaves a partial one in place: two
            // full frames plus the first two bytes of the third return two strings.
            var buffer = frame.Concat(frame).Concat(third.Take(2)).ToList();
            Assert.Equal(new[] { "type@=x/", "type@=x/" }, ValdaraFrame.Unpack(buffer));
            // Adding all but the last byte still leaves the third frame incomplete, since "三"
            // takes three UTF-8 bytes.
            buffer.AddRange(third.Skip(2).Take(third.Length - 3));
            Assert.Empty(ValdaraFrame.Unpack(buffer));
            buffer.AddRange(third.Skip(third.Length - 1));
            Assert.Equal(new[] { "type@=三/" }, ValdaraFrame.Unpack(buffer));
            Assert.Empty(buffer);
        }

        [Fact]
        public async Task ClientDecodesServerFramesSplitAtOddBytes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new List<BaseMessage>();
            var both = new ManualResetEventSlim();
            var client = new ValdaraClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // The handler signals only on the second message, so the wait below covers both
            // frames.
            client.OnReceiveMessageRaw = m => { received.Add(m); if (received.Count == 2) both.Set(); };
            await client.ConnectAsync(CancellationToken.None);
            using (var server = listener.AcceptTcpClient())
            {
                var bytes = ValdaraFrame.Pack(Parse("type@=chatmsg/txt@=你好/"))
                    .Concat(ValdaraFrame.Pack(Parse("type@=keeplive/tick@=9/"))).ToArray();
                var stream = server.GetStream();
                // The first frame is 37 bytes, so these writes split its header, then its body,
                // and the third write crosses from the first frame into the second.
                foreach (var cut in new[] { new[] { 0, 3 }, new[] { 3, 14 }, new[] { 17, 23 }, new[] { 40, bytes.Length - 40 } })
                {
                    stream.Write(bytes, cut[0], cut[1]);
                    stream.Flush();
                    // The pause gives each piece a chance to reach the client as a separate read.
                    Thread.Sleep(30);
                }
                Assert.True(both.Wait(5000));
            }
            client.Close();
            listener.Stop();
            Assert.Equal("你好", new ChatMessage(received[0]).txt);
            Assert.Equal("keeplive", received[1].type);
            Assert.Equal("9", received[1].Datas["tick"]);
        }

        [Fact]
        public async Task RefusedConnectionRaisesConnectError()
        {
            // Starting and stopping a listener yields a loopback port with nothing listening, so
            // the connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var client = new ValdaraClient("127.0.0.1", port);
            ExceptionEventArgs error = null;
            client.OnError += (s, e) => error = e;
            await Assert.ThrowsAnyAsync<SocketException>(() => client.ConnectAsync(CancellationToken.None));
            // The failure is both thrown from ConnectAsync and reported through OnError with the
            // Connect state.
            Assert.Equal(ExceptionState.Connect, error.State);
            Assert.False(client.IsConnected);
        }

        [Fact]
        public void QueueKeepsOrderAcrossTheEnd()
        {
            // This is the SDK's queue, built with a capacity of 4 and returning null when empty.
            var q = new ConcurrentQueue<string>(4);
            Assert.Null(q.Dequeue());
            q.Enqueue("a"); q.Enqueue("b"); q.Enqueue("c");
            Assert.Equal("a", q.Dequeue());
            Assert.Equal("b", q.Dequeue());
            // Five items have now been enqueued in all, more than the capacity, though only three
            // are held, and their order must still hold.
            q.Enqueue("d"); q.Enqueue("e");
            Assert.Equal(new[] { "c", "d", "e" }, new[] { q.Dequeue(), q.Dequeue(), q.Dequeue() });
            Assert.Null(q.Dequeue());
        }
    }
}
