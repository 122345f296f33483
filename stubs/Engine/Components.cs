// Stand-in for Unity's Transform/RectTransform (every transform is a RectTransform; position is
// the parent's position plus localPosition, rotation and scale not applied to children), Camera,
// Collider2D/BoxCollider2D with Physics2D.Raycast (a point test on the collider's rect),
// AudioSource, CanvasGroup and Input/Touch (set by the host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition, m_LocalEuler;
        Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Link(p);
            if (worldPositionStays) position = world;
            Runtime.ActivityChanged(go);
        }

        internal void Link(Transform p)
        {
            if (parentT is null) { Runtime.RemoveRef(Runtime.roots, go); Runtime.RemoveRef(Runtime.prefabs, go); }
            else Runtime.RemoveRef(parentT.children, this);
            parentT = p;
            if (!(p is null)) p.children.Add(this);
            else if (go.isPrefab) Runtime.prefabs.Add(go);
            else Runtime.roots.Add(go);
        }

        public Vector3 position
        {
            get { return parentT is null ? m_LocalPosition : parentT.position + m_LocalPosition; }
            set { m_LocalPosition = parentT is null ? value : value - parentT.position; }
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 localEulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = Normalize(value); } }

        public Vector3 eulerAngles
        {
            get { return parentT is null ? m_LocalEuler : Normalize(parentT.eulerAngles + m_LocalEuler); }
            set { localEulerAngles = parentT is null ? value : value - parentT.eulerAngles; }
        }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public void Rotate(float xAngle, float yAngle, float zAngle) { localEulerAngles = m_LocalEuler + new Vector3(xAngle, yAngle, zAngle); }

        static float Angle(float a)
        {
            a %= 360f;
            if (a < 0) a += 360f;
            return a >= 360f ? a - 360f : a;
        }

        static Vector3 Normalize(Vector3 v) { return new Vector3(Angle(v.x), Angle(v.y), Angle(v.z)); }

        /// <summary>A direct child by name, or a "a/b" path; inactive children are found too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetSiblingIndex(int index)
        {
            if (parentT is null) { Move(go.isPrefab ? Runtime.prefabs : Runtime.roots, go, index); }
            else Move(parentT.children, this, index);
        }

        static void Move<T>(List<T> list, T item, int index) where T : class
        {
            Runtime.RemoveRef(list, item);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Simplified: the x and y of localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>Size = sizeDelta, placed around the pivot.</summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class Camera : Behaviour
    {
        /// <summary>The Camera on the active object tagged "MainCamera".</summary>
        public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }

        /// <summary>Screen and world coordinates are the same here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>A point test at origin (the direction is not used): the first enabled
        /// Collider2D on an active object whose rect, centred on transform.position with size
        /// sizeDelta, holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (GameObject go in Runtime.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is Collider2D col) || !col.enabled) continue;
                    Vector3 centre = go.transform.position;
                    Vector2 size = ((RectTransform)go.transform).sizeDelta;
                    if (Math.Abs(origin.x - centre.x) <= size.x / 2 && Math.Abs(origin.y - centre.y) <= size.y / 2)
                        return new RaycastHit2D { collider = col };
                }
            }
            return new RaycastHit2D();
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in state: how many times Play was called.</summary>
        public int playCount;

        public void Play() { playCount++; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host API (not Unity's): the touches seen until the next call.</summary>
        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        internal static void Reset() { touches = new Touch[0]; mousePosition = Vector3.zero; }
    }
}
