// Stand-in for the Unity engine's player loop: the host surface that the Player and the tests drive.
// It registers and loads scenes, runs frames (Awake, Start, FixedUpdate, Update, coroutines, tweens,
// layout, end-of-frame coroutines, destroys), delivers pointer input and prints the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<int, Tuple<string, Action>> scenes = new Dictionary<int, Tuple<string, Action>>();
        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        static bool building, endOfFrame;
        static int? pendingScene;
        static AsyncOperation pendingOp;
        internal static Scene activeScene;
        internal static GameObject pointerOver;

        public static void RegisterScene(int index, string name, Action build) { scenes[index] = Tuple.Create(name, build); }

        /// <summary>Loads a scene at once (the host's start); scripts' loads wait for the end of the frame.</summary>
        public static void LoadScene(int index)
        {
            var old = activeScene;
            foreach (var r in roots.ToList())
                if (!r.gameObject.dontDestroy) DestroyNow(r.gameObject);
            activeScene = new Scene { name = scenes[index].Item1, buildIndex = index };
            building = true;
            try { scenes[index].Item2(); }
            finally { building = false; }
            foreach (var b in pendingAwake.ToList()) TryAwake(b);
            pendingAwake.Clear();
            SceneManager.Raise(old, activeScene);
        }
        internal static AsyncOperation RequestScene(int index)
        {
            pendingScene = index;
            return pendingOp = new AsyncOperation();
        }
        internal static int SceneIndex(string name) { return scenes.First(s => s.Value.Item1 == name).Key; }

        /// <summary>Destroys every object and clears input, coroutines and tweens (a fresh start for a test).</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToList()) DestroyNow(r.gameObject);
            coroutines.Clear(); destroyQueue.Clear(); pendingScene = null;
            DG.Tweening.DOTween.KillAll();
            SceneManager.ClearHandlers();
            Input.Clear(); pointerOver = null;
            EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>A prefab: made by the host outside any scene, it gets no messages until cloned.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            RemoveRoot(go);
            go.isPrefab = true;
            return go;
        }

        // ---- the frame ----
        public static void Frame()
        {
            Time.BeginFrame();
            foreach (var b in behaviours.ToList())
                if (Eligible(b) && !b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it on a fixed
            // timestep, zero or several times a frame. LateUpdate and OnEnable are never called.
            foreach (var b in behaviours.ToList()) if (Eligible(b) && b.started) Call(b, "FixedUpdate");
            foreach (var b in behaviours.ToList()) if (Eligible(b) && b.started) Call(b, "Update");
            TickCoroutines();
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            foreach (var g in behaviours.OfType<GridLayoutGroup>().ToList()) if (Eligible(g)) g.Layout();
            endOfFrame = true;
            TickCoroutines();
            endOfFrame = false;
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene.HasValue)
            {
                int i = pendingScene.Value; var op = pendingOp;
                pendingScene = null;
                LoadScene(i);
                op.isDone = true;
            }
            Input.EndFrame();
            Time.frameCount++;
        }

        /// <summary>Runs frames for that many seconds, paced at Application.targetFrameRate (60 when unset).</summary>
        public static void RunFor(float seconds) { RunUntil(() => false, seconds); }
        public static bool RunUntil(Func<bool> done, float timeout = 10)
        {
            var end = clock.Elapsed.TotalSeconds + timeout;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                var start = clock.Elapsed.TotalSeconds;
                Frame();
                var wait = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60) - (clock.Elapsed.TotalSeconds - start);
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            return true;
        }

        static bool Eligible(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy && InScene(b.gameObject);
        }
        static bool InScene(GameObject go) { return !go.transform.root.gameObject.isPrefab; }

        // ---- objects ----
        internal static void AddRoot(GameObject go) { roots.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go.transform); }
        internal static List<Transform> Roots { get { return roots; } }

        internal static void Added(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            behaviours.Add(b);
            if (building) pendingAwake.Add(b);
            else TryAwake(b);
        }
        static void TryAwake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy || !InScene(b.gameObject)) return;
            b.awoken = true;
            Call(b, "Awake");
        }
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!wasActive && go.activeInHierarchy && !building)
                foreach (var b in go.GetComponentsInChildren<MonoBehaviour>()) TryAwake(b);
        }

        internal static void Destroy(Object o, bool now)
        {
            if (o == null) return;
            if (now) DestroyNow(o); else if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (Transform c in go.transform) DestroyNow(c.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                else roots.Remove(go.transform);
                if (pointerOver == go) pointerOver = null;
            }
            var b = o as MonoBehaviour;
            // Only OnDestroy is called here, whereas Unity calls OnDisable first for an enabled
            // behaviour on an active object.
            if (b != null && b.awoken) Call(b, "OnDestroy");
            var comp = o as Component;
            if (comp != null && !(comp is Transform)) comp.gameObject.components.Remove(comp);
            o.destroyed = true;
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            var srcGo = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(srcGo, null, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            foreach (var b in clone.GetComponentsInChildren<MonoBehaviour>(true)) behaviours.Add(b);
            if (!building) foreach (var b in clone.GetComponentsInChildren<MonoBehaviour>()) TryAwake(b);
            else pendingAwake.AddRange(clone.GetComponentsInChildren<MonoBehaviour>(true));
            return (T)map[original];
        }
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = go;
            var st = (RectTransform)src.transform; var t = (RectTransform)go.transform;
            map[st] = t;
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = st.localPosition; t.localEulerAngles = st.localEulerAngles; t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta; t.anchorMin = st.anchorMin; t.anchorMax = st.anchorMax; t.pivot = st.pivot;
            foreach (var c in src.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var c in st.children) CloneTree(c.gameObject, t, map);
            return go;
        }
        // Copies what Unity serializes: public or [SerializeField] fields, remapping references into the clone.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            ((Behaviour)dst).enabled = (src as Behaviour)?.enabled ?? true;
            for (var type = src.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    // Any public instance field is copied, including types Unity does not
                    // serialize, such as a Dictionary, which a Unity clone would not receive from
                    // the original.
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
        }
        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            if (o != null) return map.TryGetValue(o, out var m) ? m : o;
            var e = v as Events.UnityEventBase;
            if (e != null) return e.Clone();
            var a = v as Array;
            if (a != null)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            // Anything else, such as a List or a serializable class instance, is assigned by
            // reference here, so clone and original share it. Unity's Instantiate gives the clone
            // its own copy.
            return v;
        }

        // ---- messages ----
        static MethodInfo Find(Type type, string name, int args)
        {
            var key = type.FullName + "." + name + "/" + args;
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[key] = m;
        }
        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = Find(b.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, args) as IEnumerator;
                if (r != null) StartCoroutine(b, r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        internal static void SendMessage(GameObject go, string name, object value, bool requireReceiver = true)
        {
            bool found = false;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                var m = Find(b.GetType(), name, 1) ?? Find(b.GetType(), name, 0);
                if (m == null) continue;
                found = true;
                try
                {
                    var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : new object[0]) as IEnumerator;
                    if (r != null) b.StartCoroutine(r);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            if (!found && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver on " + go.name);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        static void TickCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.atEndOfFrame ? endOfFrame && co.readyFrame <= Time.frameCount : !endOfFrame && Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
        static bool Ready(Coroutine co)
        {
            if (co.readyFrame > Time.frameCount) return false;
            var op = co.waitOn as AsyncOperation;
            if (op != null) return op.isDone;
            var other = co.waitOn as Coroutine;
            if (other != null) return other.done;
            return Time.time >= co.resumeAt;
        }
        static void Step(Coroutine co)
        {
            co.waitOn = null; co.resumeAt = 0; co.atEndOfFrame = false;
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                co.readyFrame = Time.frameCount + 1;
                var w = y as WaitForSeconds;
                // As in Unity, nothing but the end of this frame resumes in the frame that yielded.
                if (w != null) co.resumeAt = Time.realtimeSinceStartup + w.seconds;
                else if (y is WaitForEndOfFrame) { co.atEndOfFrame = true; co.readyFrame = endOfFrame ? Time.frameCount + 1 : Time.frameCount; }
                else if (y is AsyncOperation || y is Coroutine) co.waitOn = y;
                return;
            }
        }

        // ---- input ----
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parentT)
                if (t.gameObject.components.Any(c => c is T && ((Behaviour)(object)c).isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        static void Execute<T>(GameObject go, Action<T> action)
        {
            if (go == null) return;
            foreach (var h in go.components.OfType<T>().ToList())
                try { action(h); } catch (Exception e) { Debug.LogException(e); }
        }
        static Vector3 ScreenPoint(GameObject go) { return go == null ? Vector3.zero : go.transform.position; }

        /// <summary>Presses the pointer on an object (null: the empty screen): pointer-down handlers, a touch that begins this frame.</summary>
        public static GameObject PointerDown(GameObject go)
        {
            pointerOver = go;
            Input.Press(ScreenPoint(go));
            var selectable = Handler<Selectable>(go);
            EventSystem.current.SetSelectedGameObject(selectable);
            var press = Handler<IPointerDownHandler>(go) ?? Handler<IPointerClickHandler>(go);
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = press };
            Execute<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            return press;
        }
        /// <summary>Releases the pointer: pointer-up on the pressed object, then a click when it is the click handler.</summary>
        public static void PointerUp(GameObject go, GameObject press, bool click)
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = press };
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (click && press != null && Handler<IPointerClickHandler>(go) == press)
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            Input.Release();
        }
        public static void Click(GameObject go)
        {
            var press = PointerDown(go);
            Frame();
            PointerUp(go, press, true);
            Frame();
        }
        public static void Press(GameObject go, float seconds)
        {
            var press = PointerDown(go);
            RunFor(seconds);
            PointerUp(go, press, true);
            Frame();
        }
        /// <summary>Drags from an object by (dx, dy) screen pixels over a few paced frames; an enabled ScrollRect above it scrolls.</summary>
        public static void Drag(GameObject go, float dx, float dy, int frames = 10)
        {
            var press = PointerDown(go);
            var scroll = go.GetComponentInParent<ScrollRect>();
            for (int i = 0; i < frames; i++)
            {
                Input.Move(new Vector3(dx / frames, dy / frames, 0));
                if (scroll != null && scroll.isActiveAndEnabled) scroll.Scroll(dy / frames);
                RunFor(1 / 60f);
            }
            PointerUp(go, press, false);
            if (scroll != null && scroll.isActiveAndEnabled) scroll.Release();
            Frame();
        }
        public static void Type(GameObject go, string text)
        {
            EventSystem.current.SetSelectedGameObject(go);
            var tmp = go.GetComponent<TMPro.TMP_InputField>();
            if (tmp != null) tmp.text = text; else go.GetComponent<InputField>().text = text;
            Frame();
        }
        public static void Key(KeyCode key) { Input.KeyDown(key); Frame(); }

        // ---- finding and printing ----
        /// <summary>Finds an object by path such as "/Canvas/Grid/Card(Clone)[2]" ([i]: the i-th sibling of that name).</summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = roots;
            Transform found = null;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part; int index = 0;
                int b = part.LastIndexOf('[');
                if (b > 0 && part.EndsWith("]")) { name = part.Substring(0, b); index = int.Parse(part.Substring(b + 1, part.Length - b - 2)); }
                found = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                level = found.children;
            }
            return found?.gameObject;
        }
        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            var sibs = t.parentT != null ? t.parentT.children : roots;
            int i = sibs.Where(s => s.name == go.name).ToList().IndexOf(t);
            var part = go.name + (i > 0 ? "[" + i + "]" : "");
            return (t.parentT == null ? "" : PathOf(t.parentT.gameObject)) + "/" + part;
        }

        /// <summary>Each active object: its path, anchored position, text, input text and texture size.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var r in roots.ToList()) Show(r.gameObject, sb);
            return sb.ToString();
        }
        static void Show(GameObject go, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            var p = ((RectTransform)go.transform).anchoredPosition;
            sb.Append(PathOf(go)).Append(" (").Append(p.x).Append(',').Append(p.y).Append(')');
            foreach (var c in go.components)
            {
                var g = c as Graphic;
                if (g != null && !g.enabled) continue;
                if (c is Text) sb.Append(" \"").Append(((Text)c).text).Append('"');
                if (c is TMPro.TMP_Text) sb.Append(" \"").Append(((TMPro.TMP_Text)c).text).Append('"');
                if (c is InputField) sb.Append(" input \"").Append(((InputField)c).text).Append('"');
                if (c is TMPro.TMP_InputField) sb.Append(" input \"").Append(((TMPro.TMP_InputField)c).text).Append('"');
                var raw = c as RawImage;
                if (raw != null && raw.texture != null) sb.Append(" texture ").Append(raw.texture.width).Append('x').Append(raw.texture.height);
            }
            sb.AppendLine();
            foreach (Transform c in go.transform) Show(c.gameObject, sb);
        }
    }
}
