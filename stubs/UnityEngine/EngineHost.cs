// Stand-in for the Unity player's runtime: the frame loop the host drives (fixed 1/60 s step),
// the messages found by reflection (Awake, OnEnable, Start, Update, OnGUI, OnDisable,
// OnTriggerEnter, OnApplicationPause, OnApplicationQuit), coroutines, Instantiate and Destroy,
// scene loads through the host's builders, trigger contacts, and a log of what played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wake;
            public int frame;
            public bool done;
        }

        /// <summary>The host's scene builders by scene name; each creates that scene's objects.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>Sounds and effects that played, and music stopped, oldest first.</summary>
        public static readonly List<string> Played = new List<string>();

        static readonly List<GameObject> world = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<GameObject> building;
        internal static string pendingScene;
        internal static string activeScene = "";
        internal static int frameCount;
        internal static float time;

        /// <summary>Live objects of the scenes (prefabs and destroyed ones left out), in creation order.</summary>
        public static IEnumerable<GameObject> Objects => world.Where(go => !go.destroyed && !go.prefab);

        /// <summary>Forgets every object, scene, key press, saved key and log: a fresh player.</summary>
        public static void Reset()
        {
            world.Clear();
            routines.Clear();
            destroys.Clear();
            contacts.Clear();
            Played.Clear();
            pendingScene = null;
            activeScene = "";
            frameCount = 0;
            time = 0;
            Input.keys.Clear();
            Input.touches = new Touch[0];
            PlayerPrefs.Forget();
            SceneManager.Clear();
        }

        /// <summary>Takes an object and its children out of the scene: it gets no messages until copied.</summary>
        public static void MakePrefab(GameObject root)
        {
            root.prefab = true;
            foreach (Transform child in root.transform.children) MakePrefab(child.gameObject);
        }

        public static void PressKey(KeyCode key) => Input.keys.Add(key);

        public static void SetTouch(Vector2 position, TouchPhase phase) => Input.touches = new[] { new Touch { position = position, phase = phase } };

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            time = (float)(frameCount / 60.0);

            for (int i = 0; i < world.Count; i++)
            {
                foreach (Behaviour b in Behaviours(world[i]))
                {
                    if (!b.started && b.awoken && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
            }

            SendToAll("Update", true);

            foreach (Routine r in routines.ToList())
            {
                if (r.done || !(r.wake < 0 ? frameCount > r.frame : time >= r.wake && frameCount > r.frame)) continue;
                Step(r);
            }
            routines.RemoveAll(r => r.done);

            // Trigger contacts are checked here, after Update and the coroutines. Unity runs its
            // physics step, trigger messages included, before Update in each frame.
            CheckTriggers();
            SendToAll("OnGUI", true);

            foreach (var d in destroys.Where(d => d.due <= time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            world.RemoveAll(go => go.destroyed);

            if (pendingScene != null) LoadPendingScene();

            Input.keys.Clear();
            Input.touches = new Touch[0];
        }

        public static void ApplicationPause(bool pause) => SendToAll("OnApplicationPause", false, pause);

        public static void ApplicationQuit()
        {
            SendToAll("OnApplicationQuit", false);
            PlayerPrefs.Save();
        }

        internal static void Register(GameObject go)
        {
            world.Add(go);
            building?.Add(go);
        }

        internal static void Added(Component c)
        {
            if (building == null && c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void Record(string what) => Played.Add(what);

        static IEnumerable<Behaviour> Behaviours(GameObject go) => go.components.OfType<Behaviour>().ToList();

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
            {
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
            }
        }

        static void SendToAll(string message, bool startedOnly, params object[] args)
        {
            foreach (GameObject go in world.ToList())
            {
                foreach (Behaviour b in Behaviours(go))
                {
                    if (!b.destroyed && go.activeInHierarchy && (b.started || !startedOnly)) Send(b, message, args);
                }
            }
        }

        static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            return methods[(type, name)] = found;
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (!b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            if (!was && building == null)
            {
                go.activeSelfValue = value;
                Enable(go);
                return;
            }
            if (was && building == null) Disable(go);
            go.activeSelfValue = value;
        }

        static void Enable(GameObject go)
        {
            foreach (GameObject g in Tree(go).Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Behaviour b in Behaviours(g)) Wake(b);
            }
        }

        static void Disable(GameObject go)
        {
            foreach (GameObject g in Tree(go).Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Behaviour b in Behaviours(g))
                {
                    StopCoroutines(b);
                    if (b.awoken) Send(b, "OnDisable");
                }
            }
        }

        static void StopCoroutines(Behaviour b)
        {
            foreach (Routine r in routines.Where(r => r.owner == b)) r.done = true;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            r.frame = frameCount;
            r.done = r.done || !more;
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, including a
            // nested IEnumerator or a Coroutine, resumes it on the next frame, whereas Unity waits
            // for a yielded coroutine to finish.
            r.wake = more && r.body.Current is WaitForSeconds w ? time + w.seconds : -1;
        }

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>()) Rewire(c, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
            if (building == null) Enable(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = (GameObject)source.CloneRaw();
            go.prefab = false;
            go.persistent = false;
            go.components = new List<Component>();
            map[source] = go;
            Register(go);
            foreach (Component c in source.components)
            {
                Component cc = (Component)c.CloneRaw();
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
                if (cc is Behaviour b) b.awoken = b.started = false;
                if (cc is Transform t)
                {
                    go.transform = t;
                    t.children = new List<Transform>();
                    t.parentTransform = parent;
                    parent?.children.Add(t);
                }
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Fields of a copy that point inside the original are pointed inside the copy.</summary>
        static void Rewire(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) f.SetValue(c, mapped);
                }
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (!ReferenceEquals(target, null)) destroys.Add((target, time + delay));
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                if (go.activeInHierarchy) Disable(go);
                MarkDestroyed(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (target is Component c)
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(b);
                    if (b.awoken && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void MarkDestroyed(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is Behaviour b) StopCoroutines(b);
                }
            }
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            // Whole trees go, the scene's prefabs too: a DontDestroyOnLoad root keeps its children.
            List<GameObject> old = world.Where(go => !go.destroyed && go.transform.parent == null && !go.persistent).ToList();
            foreach (GameObject go in old.Where(go => go.activeInHierarchy)) Disable(go);
            foreach (GameObject go in old) MarkDestroyed(go);
            world.RemoveAll(go => go.destroyed);
            destroys.RemoveAll(d => d.target.destroyed);
            contacts.Clear();

            activeScene = name;
            List<GameObject> built = building = new List<GameObject>();
            try
            {
                SceneBuilders[name]();
            }
            finally
            {
                building = null;
            }
            foreach (GameObject go in built)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Behaviour b in Behaviours(go)) Wake(b);
            }
            SceneManager.Loaded(name);
        }

        /// <summary>
        /// OnTriggerEnter goes to both objects when two active colliders start to overlap, one of
        /// them a trigger and one of them on an object with a Rigidbody.
        /// </summary>
        static void CheckTriggers()
        {
            // Only SphereColliders take part, as spheres of their bare radius around the object's
            // position. Scale, the collider's center and the layer collision matrix are ignored,
            // and no OnTriggerStay or OnTriggerExit is ever sent; Unity applies all of these.
            List<SphereCollider> colliders = world.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<SphereCollider>()).ToList();
            contacts.RemoveWhere(p => !p.Item1.gameObject.activeInHierarchy || !p.Item2.gameObject.activeInHierarchy);
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null)) continue;
                    if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    bool overlap = Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;
                    if (!overlap)
                    {
                        contacts.Remove((a, b));
                    }
                    else if (contacts.Add((a, b)))
                    {
                        foreach (Behaviour x in Behaviours(a.gameObject)) Send(x, "OnTriggerEnter", b);
                        foreach (Behaviour x in Behaviours(b.gameObject)) Send(x, "OnTriggerEnter", a);
                    }
                }
            }
        }
    }
}
