/*
 * Checks how DanmuPaiBanTextMeshPro places incoming chat comments on the lines of a fixed-size
 * root. Build wires a canvas with its queues, a sender carrying the local uid, a statistics text
 * and a comment prefab. Say then feeds one chatmsg through the canvas queue, advances one frame
 * and returns the object that shows it. Build must run before Say, because Say reads the canvas
 * and the root that Build creates.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Valdara.SDK;
using Valdara.SDK.Messages;
using Xunit;

namespace Valdara.Tests
{
    public class DanmuLayoutTests : EngineTest
    {
        /// <summary>
        /// Uid given to DanMuSender. The tests expect comments from this uid to be drawn in
        /// SelftDanmuColor and to be shown even when every line is busy.
        /// </summary>
        const int Self = 7;
        RectTransform root;
        DanmuCanvasManage canvas;

        /// <summary>
        /// 字号20，行高24：高50的根有两行，高30的只有一行
        /// </summary>
        void Build(float height)
        {
            PlayerPrefs.SetFloat("DanmuFontSize", 20);
            var go = new GameObject("Canvas");
            go.AddComponent<ValdaraDanmuDB>();
            canvas = go.AddComponent<DanmuCanvasManage>();
            // Disabled so Unity skips its Start and Update. The queues and connectReady below are
            // filled in by hand instead.
            canvas.enabled = false;
            canvas.concurrentQueue = new ConcurrentQueue<ChatMessage>(16);
            canvas.banConcurrentQueue = new ConcurrentQueue<BaseMessage>(16);
            canvas.connectReady = true;
            go.AddComponent<DanMuSender>().useridInt = Self;
            var stats = new GameObject("Stats").AddComponent<DanMuStatistics>();
            stats.DanmuAVGLevel = stats.gameObject.AddComponent<TextMeshProUGUI>();

            root = (RectTransform)new GameObject("DanmuRoot").transform;
            root.sizeDelta = new Vector2(400, height);
            var prefab = Engine.Prefab("Danmu");
            var dm = prefab.AddComponent<DanmuManageTextMeshPro>();
            dm.txt = prefab.AddComponent<TextMeshProUGUI>();
            // Set on the prefab, so every comment instantiated from it starts with this value.
            dm.time_normal = 8;
            var paiBan = go.AddComponent<DanmuPaiBanTextMeshPro>();
            paiBan.DanmuRoot = root;
            paiBan.DanmuPrefab = prefab;
            paiBan.DanMuColor = new[] { Color.white, Color.red };
            paiBan.SelftDanmuColor = new Color(1, 1, 0);
        }

        /// <summary>
        /// 放入一条弹幕，运行一帧，返回显示它的物体
        /// </summary>
        DanmuManageTextMeshPro Say(int uid, string txt)
        {
            // Builds the message as the network layer would: an STT string with uid, nickname n
            // plus uid, the text, col 1 and level 5, deserialized into a ServerToClient
            // BaseMessage.
            canvas.concurrentQueue.Enqueue(new ChatMessage(STTSerializer.Deserialize(new BaseMessage("", MsgType.ServerToClient),
                "type@=chatmsg/uid@=" + uid + "/nn@=n" + uid + "/txt@=" + txt + "/col@=1/level@=5/")));
            Engine.Frame();
            // Finds the comment by its text, so each Say in one test needs distinct text. First
            // throws if the comment was never placed under root.
            return root.GetComponentsInChildren<DanmuManageTextMeshPro>().First(d => d.txt.text == txt);
        }

        [Fact]
        public void BusyLinesTakeNewCommentsElsewhereThenDropOthersButNotOwn()
        {
            Build(50);
            var a = Say(1, "第一条很长很长的弹幕");
            var b = Say(2, "第二条很长很长的弹幕");
            Assert.False(a.IsHide || b.IsHide);
            Assert.NotEqual(a.transform.localPosition.y, b.transform.localPosition.y);

            var c = Say(3, "别人的弹幕");
            Assert.True(c.IsHide);
            Assert.False(c.txt.enabled);
            Assert.Contains(c.gameObject, DanmuPaiBanTextMeshPro.DanmuPool);

            var own = Say(Self, "自己的弹幕");
            Assert.False(own.IsHide);
            Assert.True(own.txt.enabled);
            Assert.Equal(new Color(1, 1, 0), own.txt.color);
            // Same object as c: the hidden comment went back to the pool, and the next comment
            // took it from there.
            Assert.Same(c, own);
        }

        [Fact]
        public void ShownLineTakesOnlyACommentThatCannotCatchUp()
        {
            Build(30);
            var a = Say(1, "abcd");
            Assert.True(Engine.RunUntil(() => a.IsAllShow, 5));
            Assert.Equal(a.txt.preferredWidth, a.Width);

            // Speed is the whole path over a fixed time, and the path includes the comment's
            // width. Ten letters therefore move faster than a's four, would catch up with a on the
            // only line, and are refused.
            Assert.True(Say(2, "abcdefghij").IsHide);
            var slower = Say(3, "ab");
            Assert.False(slower.IsHide);
            Assert.Equal(a.transform.localPosition.y, slower.transform.localPosition.y);
            // 一样快的追不上
            Assert.True(Engine.RunUntil(() => slower.IsAllShow, 5));
            Assert.False(Say(4, "cd").IsHide);
        }
    }
}
