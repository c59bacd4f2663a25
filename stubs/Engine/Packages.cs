// Stand-in for the packages and plug-ins the scripts use beside the engine: TextMeshPro (TMPro),
// DOTween (DG.Tweening), UnityWebRequest (UnityEngine.Networking, over HttpClient), SceneManager,
// Analytics, the ad SDK's InterstitialAd, the status-bar plug-in, the speech SDK and
// Unity.IO.Compression's GZipStream. Only what the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }
    public class TMP_Text : MaskableGraphic
    {
        public string text = string.Empty;
        public float fontSize = 36;
        public FontStyles fontStyle;
        public float preferredWidth { get { return Measure(text, fontSize); } }
        public void SetText(StringBuilder sb) { text = sb.ToString(); }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TMP_InputField : Selectable { public string text = string.Empty; }
}

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, OutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }
    public delegate void TweenCallback();

    /// <summary>Moves a value from where it is when it starts to the end value over the duration.</summary>
    public class Tween
    {
        internal UnityEngine.Object target;
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] end, from, delta;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool killed;

        internal void Tick(float dt)
        {
            if (from == null)
            {
                from = get();
                delta = end.Select((e, i) => e - from[i]).ToArray();
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            float k = ease == Ease.Linear ? t : ease == Ease.OutSine ? (float)Math.Sin(t * Math.PI / 2)
                : ease == Ease.InSine ? 1 - (float)Math.Cos(t * Math.PI / 2) : 1 - (1 - t) * (1 - t);
            set(from.Select((f, i) => f + delta[i] * k).ToArray());
            if (t < 1) return;
            if (loops != -1 && --loops <= 0)
            {
                killed = true;
                if (onComplete != null) onComplete();
                return;
            }
            // A Yoyo loop restarts from the start value here, unlike DOTween, which plays it back
            // toward the start value.
            elapsed = 0;
            if (loopType == LoopType.Incremental) from = from.Select((f, i) => f + delta[i]).ToArray();
        }
    }
    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static Tweener Make(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            var t = new Tweener { target = target, get = get, set = set, end = end, duration = duration };
            tweens.Add(t);
            return t;
        }
        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.killed || t.target == null) { t.killed = true; continue; }
                try { t.Tick(dt); } catch (Exception e) { t.killed = true; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }
        public static void KillAll() { tweens.Clear(); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => new[] { t.position.x }, v => t.position = new Vector3(v[0], t.position.y, t.position.z), new[] { endValue }, duration);
        }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => new[] { t.position.y }, v => t.position = new Vector3(t.position.x, v[0], t.position.z), new[] { endValue }, duration);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, () => new[] { t.localEulerAngles.x, t.localEulerAngles.y, t.localEulerAngles.z },
                v => t.localEulerAngles = new Vector3(v[0], v[1], v[2]), new[] { endValue.x, endValue.y, endValue.z }, duration);
        }
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
        {
            return DOTween.Make(t, () => new[] { t.anchoredPosition.x, t.anchoredPosition.y },
                v => t.anchoredPosition = new Vector2(v[0], v[1]), new[] { endValue.x, endValue.y }, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The complete argument is ignored, so the value stays where it is and OnComplete is not
        /// called; DOTween, given true, jumps to the end value and fires the callback.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.killed = true; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    /// <summary>Runs over HttpClient without automatic decompression; isError is a system error (no answer), as in Unity.</summary>
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.None, UseCookies = false });
        readonly HttpRequestMessage request;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public int timeout;
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        UnityWebRequest(HttpMethod method, string url) { request = new HttpRequestMessage(method, url); }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(HttpMethod.Get, uri); }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(HttpMethod.Post, uri) { request = { Content = new FormUrlEncodedContent(formFields) } };
        }
        public void SetRequestHeader(string name, string value) { request.Headers.TryAddWithoutValidation(name, value); }

        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using (var cts = timeout > 0 ? new CancellationTokenSource(timeout * 1000) : new CancellationTokenSource())
                    using (var response = await client.SendAsync(request, cts.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception e)
                {
                    isError = true;
                    error = e.GetBaseException().Message;
                }
                op.isDone = true;
            });
            return op;
        }
        public void Dispose() { request.Dispose(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Loads the host's registered scenes at the end of the frame, in place of the current one.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { LoadScene(Engine.SceneIndex(sceneName)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(Engine.SceneIndex(sceneName)); }
        public static Scene GetActiveScene() { return Engine.activeScene; }
        /// <summary>Only one scene is loaded at a time, and it is already the active one.</summary>
        public static bool SetActiveScene(Scene scene) { return scene.name == Engine.activeScene.name; }
        internal static void Raise(Scene old, Scene loaded)
        {
            if (sceneLoaded != null) sceneLoaded(loaded, LoadSceneMode.Single);
            if (activeSceneChanged != null) activeSceneChanged(old, loaded);
        }
        internal static void ClearHandlers() { sceneLoaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    /// <summary>Records each custom event.</summary>
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();
        /// <summary>
        /// Only the event name is kept and eventData is dropped, while Unity's Analytics sends both
        /// to its service.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add(customEventName);
            return AnalyticsResult.Ok;
        }
    }
}

namespace GoogleMobileAds.Api
{
    /// <summary>Stands in for the ad SDK's interstitial; Ad.cs only declares a field of it.</summary>
    public class InterstitialAd { }
}

namespace Unity.IO.Compression
{
    /// <summary>Hands on to System.IO.Compression.GZipStream.</summary>
    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Decompress ? System.IO.Compression.CompressionMode.Decompress : System.IO.Compression.CompressionMode.Compress) { }
    }
}

/// <summary>Stands in for the status-bar plug-in: keeps what it is asked.</summary>
public static class AndroidStatusBar
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }
    public static States navigationBarState;
    public static bool dimmed;
}

/// <summary>Stands in for the speech SDK: writes what it is asked to say to stdout and reports the end
/// after a time that grows with the text.</summary>
public class SpeechSynthesizer
{
    public event Action SpeakCompleted;
    public void StartSpeaking(string text)
    {
        Debug.Log("[speech] " + text);
        Task.Delay(300 + 100 * text.Length).ContinueWith(_ => { if (SpeakCompleted != null) SpeakCompleted(); });
    }
}
