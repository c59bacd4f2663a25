// Stand-in for the Unity engine (UnityEngine core): objects, game objects, components, transforms
// and coroutines, run headless by the host surface in Engine.cs. Only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = string.Empty;
        public virtual string name { get { return objName; } set { objName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object o) { Engine.Destroy(o, false); }
        public static void DestroyImmediate(Object o) { Engine.Destroy(o, true); }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            go.transform.root.gameObject.dontDestroy = true;
        }
        public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, dontDestroy, isPrefab;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform to an object made with new GameObject.
            Attach(new RectTransform());
            Engine.AddRoot(this);
        }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            // Only Awake is delivered on activation here. Unity would also call OnEnable or
            // OnDisable, which this stub never calls.
            Engine.ActiveChanged(this, was);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            var c = Attach((Component)Activator.CreateInstance(t));
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); GetComponentsInChildren(false, results); }
        void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy) return;
            results.AddRange(components.OfType<T>());
            foreach (var c in transform.children.ToList()) c.gameObject.GetComponentsInChildren(includeInactive, results);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null) { Engine.SendMessage(this, methodName, value); }
        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (var t = transform; t != null; t = t.parentT) Engine.SendMessage(t.gameObject, methodName, value, false);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName, object value = null) { gameObject.SendMessageUpwards(methodName, value); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public Vector3 position
        {
            // Parent rotation and scale are ignored here, unlike Unity, which maps the local
            // position through the full parent transform.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        /// <summary>Moves by the world position only, as position has no rotation or scale here.</summary>
        public Matrix4x4 localToWorldMatrix { get { var p = position; return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1, m03 = p.x, m13 = p.y, m23 = p.z }; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            else Engine.RemoveRoot(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else Engine.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, was);
        }
        List<Transform> Siblings { get { return parentT != null ? parentT.children : Engine.Roots; } }
        public int GetSiblingIndex() { return Siblings.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        Vector2 size;
        public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            // Equals localPosition here and ignores anchors and pivot, whereas Unity measures it
            // from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta
        {
            get { return size; }
            set
            {
                if (size == value) return;
                size = value;
                Engine.SendMessage(gameObject, "OnRectTransformDimensionsChange", null, false);
            }
        }
        /// <summary>
        /// Always centered here and sized straight from sizeDelta. In Unity, the rect is offset by
        /// the pivot, and its size adds the anchor span of the parent to sizeDelta.
        /// </summary>
        public Rect rect { get { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); } }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        public bool isDone { get { return done; } internal set { done = value; } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        internal int readyFrame;
        internal float resumeAt;
        internal object waitOn;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
