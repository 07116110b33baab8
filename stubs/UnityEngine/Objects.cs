// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool pendingDestroy;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Instantiate(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Instantiate(original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;
        internal bool awoken;
        internal int order;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.go = this;
            components.Add(t);
            Engine.Register(this);
        }

        internal GameObject(bool copy) { }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { Transform p = transform.parent; return active && ((object)p == null || p.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T));
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform)
            {
                if (!child.go.active) continue;
                found = child.go.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        internal virtual void Activated() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int resumeFrame;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localEuler;
        internal Vector3 scale = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, euler = eulerAngles, lossy = lossyScale;
            if ((object)parentT != null) parentT.children.Remove(this);
            parentT = p;
            if ((object)p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = euler;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(lossy.x, ps.x), Div(lossy.y, ps.y), Div(lossy.z, ps.z));
            }
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        /// <summary>Angles read back as Unity gives them, each in [0, 360).</summary>
        static Vector3 Wrap(Vector3 e) { return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); }

        static float Wrap(float a)
        {
            float w = a - 360f * (float)Math.Floor(a / 360f);
            return w >= 360f ? 0f : w;
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
        public Transform root { get { return (object)parentT == null ? this : parentT.root; } }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return Wrap(localEuler); } set { localEuler = value; } }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)parentT == null) return scale;
                Vector3 p = parentT.lossyScale;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        /// <summary>
        /// Parent and local angles are added axis by axis. This matches Unity only for rotation
        /// about z alone.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return Wrap((object)parentT == null ? localEuler : parentT.eulerAngles + localEuler); }
            set { localEuler = (object)parentT == null ? value : value - parentT.eulerAngles; }
        }

        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

        public Vector3 position
        {
            get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Only the z angle rotates the point, so x and y rotations have no effect on positions
        /// here, unlike Unity's full 3D rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 r = Rotate2D(new Vector3(p.x * s.x, p.y * s.y, p.z * s.z), eulerAngles.z);
            return position + r;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 r = Rotate2D(p - position, -eulerAngles.z);
            return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
        }

        static Vector3 Rotate2D(Vector3 v, float degrees)
        {
            double a = degrees * Math.PI / 180;
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        /// <summary>
        /// The angles are added to the local ones instead of being composed as rotations, as Unity
        /// does. The results agree only when z alone turns.
        /// </summary>
        public void Rotate(Vector3 eulers) { localEuler = localEuler + eulers; }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
    }
}
