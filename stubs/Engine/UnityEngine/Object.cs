// Unity stand-in: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform, written from
// what src/ and the host call. Messages, Instantiate and Destroy follow shared/ENGINE.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b) return !a && !b;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// Takes effect at the end of the frame; a null or destroyed object is left alone.
        public static void Destroy(Object o) { if (o) PlayerLoop.toDestroy.Add(o); }
        /// <summary>
        /// Does nothing here; in Unity it keeps the object when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, true); }

        static T Instantiate<T>(T original, Transform parent, bool local) where T : Object
        {
            // Only a GameObject or a Component can be copied here; Unity also clones other objects
            // such as a Material, which this cast rejects with an exception.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.parent = parent;
            copy.transform.localPosition = local ? source.transform.localPosition : source.transform.position;
            foreach (var pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    // Only public fields are copied, so private serialized fields keep their
                    // defaults, and a List field is the same list in both objects, while Unity
                    // gives the clone its own copy.
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(pair.Key);
                        Object mapped;
                        if (v is Object && map.TryGetValue((Object)v, out mapped)) v = mapped;
                        else if (v != null && v.GetType().Namespace == "UnityEngine.Events") v = Activator.CreateInstance(v.GetType());
                        f.SetValue(pair.Value, v);
                    }
                }
            }
            if (!PlayerLoop.loading) PlayerLoop.Activate(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localScale = source.transform.localScale;
            go.transform.eulerAngles = source.transform.eulerAngles;
            foreach (var c in source.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in source.transform.children)
            {
                var cc = Copy(child.gameObject, map);
                cc.transform.parent = go.transform;
                cc.transform.localPosition = child.localPosition;
            }
            return go;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            Attach(new Transform());
            PlayerLoop.scene.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Subtree()) yield return g;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            activeSelf = value;
            if (PlayerLoop.loading || !PlayerLoop.scene.Contains(this)) return;
            foreach (var g in Subtree().ToList())
            {
                if (g.activeInHierarchy && !before.Contains(g)) foreach (var c in g.components.ToList()) PlayerLoop.Wake(c);
                else if (!g.activeInHierarchy && before.Contains(g)) PlayerLoop.SendAll(g, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type));
            if (c is TextMesh && GetComponent<Renderer>() == null) AddComponent<Renderer>();
            if (!PlayerLoop.loading && activeInHierarchy && PlayerLoop.scene.Contains(this)) PlayerLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

        /// Searches the active scene objects by name.
        public static GameObject Find(string name)
        {
            // A name holding '/' is matched as a whole here, while Unity takes it as a path
            // through the hierarchy.
            return PlayerLoop.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal double due;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, due = Time.now + time });
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            PlayerLoop.coroutines.Add(co);
            PlayerLoop.Advance(co);
            return co;
        }

        /// Stops the coroutine whichever behaviour started it.
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines()
        {
            foreach (var co in PlayerLoop.coroutines) if (co.owner == this) co.done = true;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            // The parent's rotation and scale are not applied, unlike Unity: a child at local x 1
            // under a parent scaled by 2 sits 1 unit from it here and 2 in Unity.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        /// Setting the parent keeps the world position.
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 world = position;
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
                position = world;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// The order is kept in the parent's children list, so this works only under a parent here,
        /// while Unity also orders the root objects of a scene.
        /// </summary>
        public void SetAsLastSibling() { SetSiblingIndex(_parent.children.Count - 1); }
        public void SetSiblingIndex(int index)
        {
            _parent.children.Remove(this);
            _parent.children.Insert(index, this);
        }
    }
}
