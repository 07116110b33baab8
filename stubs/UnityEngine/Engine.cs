// Stand-in for the Unity engine's player loop: messages, coroutines, invokes, plain physics,
// Instantiate and Destroy on a simulated clock; the host calls are in Host at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// The clock advances by this fixed 1/60 s every frame, and physics runs once per frame on
        /// the same step. In Unity, frame time varies, and physics runs on its own fixed step, zero
        /// or more times a frame.
        /// </summary>
        public const float Step = 1f / 60;
        public static float Now;
        static int frame;
        static bool begun;
        static int nextOrder;
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<Object> toDestroy = new List<Object>();
        static HashSet<long> contacts = new HashSet<long>();
        static HashSet<GameObject> hovered = new HashSet<GameObject>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<KeyValuePair<GameObject, string>> mouseQueue = new List<KeyValuePair<GameObject, string>>();

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due, repeat;
        }

        /// <summary>
        /// Objects are only marked destroyed here, and no OnDisable or OnDestroy is sent. Unity
        /// sends both to the scripts of a scene that is unloaded.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            contacts.Clear();
            hovered.Clear();
            mouseQueue.Clear();
            Now = 0;
            frame = 0;
            begun = false;
            Input.button = false;
            Input.mousePosition = Vector3.zero;
        }

        public static IEnumerable<GameObject> All() { return objects.ToArray(); }

        public static void Register(GameObject go)
        {
            go.order = nextOrder++;
            objects.Add(go);
        }

        static bool IsPrefab(GameObject go)
        {
            return go.transform.root.go.prefab;
        }

        /// <summary>In the running scene: not a prefab, not destroyed, and the scene has begun.</summary>
        static bool Live(GameObject go)
        {
            return begun && !go.destroyed && !IsPrefab(go);
        }

        static bool Running(Component c)
        {
            if (c.destroyed || !Live(c.go) || !c.go.activeInHierarchy) return false;
            Behaviour b = c as Behaviour;
            return b == null || b.enabled;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name + args), out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
                if (found != null) break;
            }
            methods[(type, name + args)] = found;
            return found;
        }

        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }

        /// <summary>Calls the named method, with the argument when it takes one, on every running script of the object.</summary>
        public static void SendMessage(GameObject go, string name, object arg = null)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !Running(b)) continue;
                if (arg != null && FindMethod(b.GetType(), name, 1) != null) Call(b, name, arg);
                else Call(b, name);
            }
        }

        // ---- life cycle ----

        static void Wake(GameObject go)
        {
            if (!Live(go) || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
            foreach (Transform child in go.transform) Wake(child.go);
        }

        static void WakeComponent(Component c)
        {
            if (c.destroyed) return;
            c.Activated();
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !c.destroyed && c.go.activeInHierarchy) Call(b, "OnEnable");
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                StopCoroutines(b);
                if (b.awoken && b.enabled) Call(b, "OnDisable");
            }
            foreach (Transform child in go.transform)
                if (child.go.active) Sleep(child.go);
        }

        public static void ComponentAdded(Component c)
        {
            if (Live(c.go) && c.go.activeInHierarchy) WakeComponent(c);
        }

        public static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!Live(go)) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Wake(go);
            else if (!now && wasActive) Sleep(go);
        }

        public static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || !m.awoken || !Live(b.go) || !b.go.activeInHierarchy) return;
            if (b.enabled) Call(m, "OnEnable");
            else Call(m, "OnDisable");
        }

        public static void Begin()
        {
            if (begun) return;
            begun = true;
            foreach (GameObject go in objects.ToArray())
                if ((object)go.transform.parent == null) Wake(go);
        }

        // ---- Instantiate and Destroy ----

        public static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            // Every instance field of each component is copied: references to objects inside the
            // copied hierarchy are pointed at their copies, and delegate fields are cleared. Unity
            // copies only serialized fields and leaves the rest at their defaults.
            GameObject source = original is Component ? ((Component)(Object)original).go : original as GameObject;
            if (source == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component) RemapFields((Component)pair.Value, map);
            copy.transform.localPos = position.HasValue ? position.Value : source.transform.position;
            copy.transform.localEuler = rotation.HasValue ? rotation.Value.eulerAngles : source.transform.eulerAngles;
            copy.transform.scale = source.transform.lossyScale;
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(true);
            copy.name = source.name;
            copy.active = source.active;
            Register(copy);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc = (Component)c.ShallowCopy();
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            Transform t = copy.transform;
            t.parentT = null;
            t.children = new List<Transform>();
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.go, map);
                childCopy.transform.parentT = t;
                t.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            if (c is MonoBehaviour)
            {
                MonoBehaviour b = (MonoBehaviour)c;
                b.awoken = b.started = false;
            }
            if (c is Transform) return;
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(c, null);
                    else f.SetValue(c, Remap(v, map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = v as IList;
            if (list != null && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.pendingDestroy) return;
            obj.pendingDestroy = true;
            toDestroy.Add(obj);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.go);
        }

        /// <summary>
        /// Neither branch sends OnDestroy, which Unity sends to each destroyed script. A component
        /// removed on its own also gets no OnDisable here, while Unity disables an enabled script
        /// before destroying it.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.destroyed) return;
                if (go.activeInHierarchy && Live(go)) Sleep(go);
                Transform p = go.transform.parentT;
                if ((object)p != null) p.children.Remove(go.transform);
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (c != null && !c.destroyed)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
            }
        }

        // ---- coroutines and invokes ----

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The coroutine starts and runs to its first yield even when the owner's object is
            // inactive, whereas Unity refuses with an error.
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        public static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                co.resumeFrame = frame + 1;
                co.resumeAt = 0;
                co.waitFor = null;
                if (y is WaitForSeconds) co.resumeAt = Now + ((WaitForSeconds)y).seconds;
                else if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                else if (y is Coroutine) co.waitFor = (Coroutine)y;
                return;
            }
            co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (frame < co.resumeFrame || Now + 1e-4f < co.resumeAt) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        public static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, due = Now + time, repeat = repeat });
        }

        public static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (Now + 1e-4f < inv.due) continue;
                if (inv.repeat >= 0) inv.due += Math.Max(inv.repeat, Step);
                else invokes.Remove(inv);
                if (inv.target.go.activeInHierarchy || inv.repeat < 0) Call(inv.target, inv.method);
            }
        }

        // ---- physics ----

        static IEnumerable<Component> RunningComponents<T>()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !Live(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is T && Running(c)) yield return c;
            }
        }

        /// <summary>
        /// Bodies move only by gravity and by sliding along edge colliders, and overlaps give only
        /// OnTriggerEnter2D and OnCollisionEnter2D. Unity also resolves collisions and sends the
        /// Stay and Exit messages, which never come from this stub.
        /// </summary>
        static void Physics()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            List<EdgeCollider2D> edges = new List<EdgeCollider2D>();
            foreach (Component c in RunningComponents<Collider2D>())
            {
                colliders.Add((Collider2D)c);
                if (c is EdgeCollider2D && ((EdgeCollider2D)c).points.Length > 1) edges.Add((EdgeCollider2D)c);
            }
            foreach (Component c in RunningComponents<Rigidbody2D>())
                if (!((Rigidbody2D)c).isKinematic) Fall((Rigidbody2D)c, edges);

            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.go == b.go || !a.Overlaps(b)) continue;
                    long key = Key(a, b);
                    now.Add(key);
                    if (contacts.Contains(key)) continue;
                    Contact(a, b);
                }
            contacts = now;
        }

        static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetHashCode(), y = b.GetHashCode();
            return x < y ? (x << 32) ^ y : (y << 32) ^ x;
        }

        static void Contact(Collider2D a, Collider2D b)
        {
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (a.isTrigger || b.isTrigger)
            {
                if (ra == null && rb == null) return;
                SendMessage(a.go, "OnTriggerEnter2D", b);
                if (Running(b)) SendMessage(b.go, "OnTriggerEnter2D", a);
            }
            else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
            {
                SendMessage(a.go, "OnCollisionEnter2D", new Collision2D { collider = b });
                if (Running(b)) SendMessage(b.go, "OnCollisionEnter2D", new Collision2D { collider = a });
            }
        }

        /// <summary>Gravity, and sliding without friction along the edges a body lands on.</summary>
        static void Fall(Rigidbody2D body, List<EdgeCollider2D> edges)
        {
            Transform t = body.transform;
            // Gravity is a fixed 9.81 downward, with no gravity scale, mass or drag applied as
            // Unity applies them.
            Vector2 g = new Vector2(0, -9.81f);
            if (body.edge != null && (body.edge.destroyed || !edges.Contains(body.edge) || body.segment + 1 >= body.edge.points.Length)) body.edge = null;
            if (body.edge != null)
            {
                Vector2 a = body.edge.WorldPoint(body.segment), b = body.edge.WorldPoint(body.segment + 1);
                Vector2 d = b - a;
                float len = d.magnitude;
                Vector2 dir = d * (1 / len);
                body.speed += (g.x * dir.x + g.y * dir.y) * Step;
                Vector2 p = (Vector2)t.position + dir * (body.speed * Step);
                Vector2 ap = p - a;
                float along = (ap.x * dir.x + ap.y * dir.y) / len;
                t.position = new Vector3(p.x, p.y, t.position.z);
                int next = along > 1 ? body.segment + 1 : along < 0 ? body.segment - 1 : body.segment;
                if (next != body.segment)
                {
                    if (next >= 0 && next + 1 < body.edge.points.Length) body.segment = next;
                    else { body.velocity = dir * body.speed; body.edge = null; }
                }
                return;
            }
            body.velocity = body.velocity + g * Step;
            Vector2 from = t.position, to = from + body.velocity * Step;
            foreach (EdgeCollider2D e in edges)
            {
                if (e.attachedRigidbody == body) continue;
                for (int i = 0; i + 1 < e.points.Length; i++)
                {
                    Vector2 a = e.WorldPoint(i), b = e.WorldPoint(i + 1);
                    if (Math.Abs(b.x - a.x) < 1e-5f || to.x < Math.Min(a.x, b.x) || to.x > Math.Max(a.x, b.x)) continue;
                    float yFrom = a.y + (b.y - a.y) * (from.x - a.x) / (b.x - a.x);
                    float yTo = a.y + (b.y - a.y) * (to.x - a.x) / (b.x - a.x);
                    if (from.y >= yFrom - 1e-3f && to.y <= yTo)
                    {
                        Vector2 d = b - a;
                        Vector2 dir = d * (1 / d.magnitude);
                        body.edge = e;
                        body.segment = i;
                        body.speed = body.velocity.x * dir.x + body.velocity.y * dir.y;
                        t.position = new Vector3(to.x, yTo, t.position.z);
                        return;
                    }
                }
            }
            t.position = new Vector3(to.x, to.y, t.position.z);
        }

        // ---- mouse ----

        static Collider2D MouseCollider(GameObject go)
        {
            if (go.destroyed || !Live(go) || !go.activeInHierarchy) return null;
            foreach (Component c in go.components)
                if (c is Collider2D && ((Collider2D)c).enabled && !c.destroyed) return (Collider2D)c;
            return null;
        }

        /// <summary>
        /// Every object whose first enabled 2D collider contains the point gets the messages, not
        /// only the front-most hit, as in Unity. OnMouseOver and OnMouseDrag are never sent here.
        /// </summary>
        static void Mouse()
        {
            foreach (KeyValuePair<GameObject, string> m in mouseQueue.ToArray())
                if (MouseCollider(m.Key) != null) SendMessage(m.Key, m.Value);
            mouseQueue.Clear();
            Camera cam = MainCamera();
            Vector2 p = cam == null ? (Vector2)Input.mousePosition : (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
            HashSet<GameObject> over = new HashSet<GameObject>();
            foreach (GameObject go in objects.ToArray())
            {
                Collider2D c = MouseCollider(go);
                if (c != null && c.Contains(p)) over.Add(go);
            }
            foreach (GameObject go in over)
                if (!hovered.Contains(go)) SendMessage(go, "OnMouseEnter");
            foreach (GameObject go in hovered)
                if (!over.Contains(go) && !go.destroyed) SendMessage(go, "OnMouseExit");
            hovered = over;
        }

        /// <summary>
        /// Returns the first running camera of any tag. Unity's Camera.main takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera MainCamera()
        {
            foreach (Component c in RunningComponents<Camera>()) return (Camera)c;
            return null;
        }

        // ---- the frame ----

        public static void Frame()
        {
            // FixedUpdate and LateUpdate are never called in this frame, unlike in Unity's player
            // loop.
            Begin();
            frame++;
            Now += Step;
            Physics();
            Mouse();
            foreach (Component c in RunningComponents<MonoBehaviour>())
            {
                MonoBehaviour b = (MonoBehaviour)c;
                if (b.started || !Running(b)) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (Component c in RunningComponents<MonoBehaviour>())
                if (((MonoBehaviour)c).started && Running(c)) Call((MonoBehaviour)c, "Update");
            foreach (Component c in RunningComponents<Animator>())
                ((Animator)c).Advance(Step);
            RunInvokes();
            RunCoroutines();
            List<Object> dying = new List<Object>(toDestroy);
            toDestroy.Clear();
            foreach (Object o in dying) DestroyNow(o);
            objects.RemoveAll(go => go.destroyed);
        }
    }

    /// <summary>The host's calls into the engine stand-in: the scene, the clock and the input.</summary>
    public static class Host
    {
        /// <summary>Empties the scene and sets the clock to 0. Objects made next are woken at Begin or the first frame.</summary>
        public static void NewScene() { Engine.Reset(); }

        /// <summary>Makes the object a prefab: outside the running scene, only copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject go) { go.prefab = true; return go; }

        /// <summary>Wakes the scene built since NewScene (Awake and OnEnable).</summary>
        public static void Begin() { Engine.Begin(); }

        public static void Step() { Engine.Frame(); }

        public static void Run(float seconds)
        {
            float end = Engine.Now + seconds - Engine.Step / 2;
            do Engine.Frame(); while (Engine.Now < end);
        }

        /// <summary>An object of the running scene by name, or by a path of names such as a/b/c.</summary>
        public static GameObject Find(string nameOrPath)
        {
            string[] parts = nameOrPath.Split('/');
            foreach (GameObject go in Engine_Objects())
            {
                if (go.name != parts[0]) continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && (object)t != null; i++)
                {
                    Transform next = null;
                    foreach (Transform child in t)
                        if (child.name == parts[i]) { next = child; break; }
                    t = next;
                }
                if ((object)t != null) return t.gameObject;
            }
            return null;
        }

        static IEnumerable<GameObject> Engine_Objects()
        {
            foreach (GameObject go in Engine.All())
                if (!go.destroyed && !go.transform.root.go.prefab) yield return go;
        }

        public static void Click(GameObject go)
        {
            Over(go);
            Input.button = true;
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseDown"));
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseUp"));
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseUpAsButton"));
            Engine.Frame();
            Input.button = false;
        }

        public static void Down(GameObject go)
        {
            Over(go);
            Input.button = true;
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseDown"));
            Engine.Frame();
        }

        public static void Up(GameObject go)
        {
            Over(go);
            Input.button = false;
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseUp"));
            Engine.mouseQueue.Add(new KeyValuePair<GameObject, string>(go, "OnMouseUpAsButton"));
            Engine.Frame();
        }

        public static void Press() { Input.button = true; Engine.Frame(); }
        public static void Release() { Input.button = false; Engine.Frame(); }

        /// <summary>Moves the mouse to a world point, through the main camera.</summary>
        public static void Mouse(float x, float y)
        {
            Engine.Begin();
            Camera cam = Camera.main;
            Vector3 world = new Vector3(x, y, 0);
            Input.mousePosition = cam == null ? world : cam.WorldToScreenPoint(world);
            Input.mousePosition.z = 0;
            Engine.Frame();
        }

        static void Over(GameObject go)
        {
            Engine.Begin();
            Camera cam = Camera.main;
            Vector3 p = go.transform.position;
            Input.mousePosition = cam == null ? p : cam.WorldToScreenPoint(p);
            Input.mousePosition.z = 0;
        }
    }
}
