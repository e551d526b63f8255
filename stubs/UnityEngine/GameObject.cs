// Engine stand-in (not Unity): GameObject — components, tag, layer, active state, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool asset, dontDestroy;
        bool activeSelfFlag;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { Engine.objects.Add(this); }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelfFlag = active;
            tr = new Transform { go = this };
            comps.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parent is null || tr.parent.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            ChangeHierarchy(tr, () => activeSelfFlag = value);
        }

        // runs a change that may alter activeInHierarchy below `top`, then sends OnEnable/OnDisable where it did
        internal static void ChangeHierarchy(Transform top, Action change)
        {
            var list = new List<GameObject>();
            Walk(top.go, list, true);
            var before = list.ConvertAll(g => g.activeInHierarchy);
            change();
            for (int i = 0; i < list.Count; i++)
                if (!list[i].destroyed && !list[i].asset && before[i] != list[i].activeInHierarchy) list[i].Activate(!before[i]);
        }

        internal static void Walk(GameObject g, List<GameObject> into, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            into.Add(g);
            foreach (var k in g.tr.kids) Walk(k.go, into, includeInactive);
        }

        // Awake (first time) and OnEnable when becoming active; OnDisable and coroutine stop when not
        internal void Activate(bool on)
        {
            foreach (var c in comps.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.destroyed) continue;
                if (on)
                {
                    if (!mb.awoken) { mb.awoken = true; Engine.Send(mb, "Awake"); }
                    if (mb.enabled && !mb.destroyed && activeInHierarchy) Engine.Send(mb, "OnEnable");
                }
                else
                {
                    if (mb.awoken && mb.enabled) Engine.Send(mb, "OnDisable");
                    Engine.StopRoutines(mb);
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }
        public Component GetComponentInChildren(Type type)
        {
            var list = new List<GameObject>();
            Walk(this, list, false);
            foreach (var g in list) { var c = g.GetComponent(type); if (c is not null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<GameObject>();
            Walk(this, list, includeInactive);
            var r = new List<T>();
            foreach (var g in list) foreach (var c in g.comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.types)
                    if (t != null && !t.IsAbstract && t != typeof(Collider) && GetComponent(t) is null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            if (c is MonoBehaviour) Serialized(c, 0);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (!asset && activeInHierarchy)
                {
                    mb.awoken = true;
                    Engine.Send(mb, "Awake");
                    if (mb.enabled && !mb.destroyed && activeInHierarchy) Engine.Send(mb, "OnEnable");
                }
            }
            return c;
        }

        // As the engine's serializer leaves them: public arrays (of a serializable type: not object[]), lists and
        // strings of a script are empty, not null, and its public [Serializable] class fields hold an instance.
        static void Serialized(object o, int depth)
        {
            // Only public fields are filled here, and nested [Serializable] objects only to three
            // levels; Unity's serializer also fills private fields marked [SerializeField] and
            // nests up to ten levels.
            foreach (var f in o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (f.IsInitOnly || f.GetValue(o) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && t.GetArrayRank() == 1 && t.GetElementType() != typeof(object)) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (depth < 3 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var v = Activator.CreateInstance(t);
                    Serialized(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        static IEnumerable<GameObject> Live()
        {
            foreach (var g in Engine.objects.ToArray())
                if (!g.asset && !g.destroyed && g.activeInHierarchy) yield return g;
        }

        // "name", or a path "a/b/c" (a leading '/' anchors the first name at a root object)
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in Live())
            {
                if (g.name != parts[^1]) continue;
                var t = g.tr;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t is not null && t.go.name == parts[i]; }
                if (ok && (!rooted || t.parent is null)) return g;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var g in Live()) if (g.tag == tag) return g;
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var g in Live()) if (g.tag == tag) r.Add(g);
            return r.ToArray();
        }
    }
}
