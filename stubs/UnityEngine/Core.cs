// Stand-in for the Unity engine, not Unity itself: objects, components, messages and the frame
// loop, written from what src/ and stubs/ call. Host.Frame is the host surface that the start and
// the tests turn frames with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_bDestroyed;
        string m_strName = "";

        public virtual string name { get { return m_strName; } set { m_strName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool bANull = (object)a == null || a.m_bDestroyed;
            bool bBNull = (object)b == null || b.m_bDestroyed;
            if (bANull || bBNull)
            {
                return bANull && bBNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return this == o as Object; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame.
        public static void Destroy(Object obj) { Host.ms_listDestroy.Add(obj); }

        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        /// <summary>
        /// Only a Prefab is accepted here, through its Build method. Unity's Instantiate copies any
        /// Object, whereas in this stub any other type throws InvalidCastException.
        /// </summary>
        public static Object Instantiate(Object original) { return ((Prefab)original).Build(); }

        // The stand-in never loads another scene, so every object already stays.
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in GameObject.ms_listAll)
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<T>());
                }
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> ms_listAll = new List<GameObject>();
        internal List<Component> m_listComp = new List<Component>();
        bool m_bActive = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; internal set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            m_listComp.Add(transform);
            ms_listAll.Add(this);
        }

        public bool activeSelf { get { return m_bActive; } }

        public bool activeInHierarchy
        {
            get { return m_bActive && !m_bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool bValue)
        {
            m_bActive = bValue;
            // Unlike Unity, no OnEnable or OnDisable is sent; activating an object only runs Awake
            // on scripts that have not yet been awoken.
            Host.AwakeTree(this);
        }

        public bool CompareTag(string strTag) { return tag == strTag; }

        public static GameObject Find(string name)
        {
            // Matches the name only. Unity also accepts a hierarchy path with slashes, which here
            // finds nothing unless an object has that exact name.
            return ms_listAll.Find(go => go.name == name && go.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            if (type == typeof(RectTransform))
            {
                return ReplaceTransform();
            }
            // The object is attached before its constructor runs, as the engine's native side is.
            Component comp = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            comp.gameObject = this;
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(comp, null);
            m_listComp.Add(comp);
            Host.AwakeTree(this);
            return comp;
        }

        // A UI object holds a RectTransform in place of its Transform.
        RectTransform ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform();
            rt.gameObject = this;
            rt.position = old.position;
            rt.localScale = old.localScale;
            rt.parent = old.parent;
            foreach (Transform child in old.m_listChild.ToArray())
            {
                child.parent = rt;
            }
            old.parent = null;
            m_listComp[m_listComp.IndexOf(old)] = rt;
            transform = rt;
            return rt;
        }

        public Component GetComponent(Type type)
        {
            return m_listComp.Find(c => type.IsInstanceOfType(c) && !c.m_bDestroyed);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_listComp)
            {
                if (c is T && !c.m_bDestroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                list.AddRange(GetComponents<T>());
                foreach (Transform child in transform.m_listChild)
                {
                    list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] arr = GetComponentsInChildren<T>();
            return arr.Length > 0 ? arr[0] : default(T);
        }

        // Calls the named method, with or without the argument, on every script of this object.
        public void SendMessage(string methodName, object value)
        {
            // A missing receiver is skipped silently here, whereas Unity's default SendMessage
            // logs an error when no script has the method.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo mi = Host.FindMethod(mb.GetType(), methodName, 1);
                if (mi != null)
                {
                    Host.Call(mb, mi, new object[] { value });
                }
                else
                {
                    Host.Call(mb, Host.FindMethod(mb.GetType(), methodName, 0), null);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public bool CompareTag(string strTag) { return gameObject.CompareTag(strTag); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_kOwner = this, m_kIter = routine };
            Host.ms_listCoroutine.Add(co);
            Host.Step(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_kOwner;
        internal IEnumerator m_kIter;
    }

    public class Transform : Component
    {
        internal Transform m_kParent;
        internal List<Transform> m_listChild = new List<Transform>();

        // World position; a child does not follow when its parent moves.
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_kParent; }
            set
            {
                if (m_kParent != null) m_kParent.m_listChild.Remove(this);
                m_kParent = value;
                if (value != null) value.m_listChild.Add(this);
            }
        }

        public int childCount { get { return m_listChild.Count; } }
        public Transform GetChild(int index) { return m_listChild[index]; }
        public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        // Bottom-left, top-left, top-right, bottom-right around position.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Vector3 s = lossyScale;
            // The pivot is taken as the centre and rotation is ignored, unlike Unity, where the
            // corners follow the pivot and rotation.
            float hx = sizeDelta.x * 0.5f * s.x, hy = sizeDelta.y * 0.5f * s.y;
            fourCornersArray[0] = position + new Vector3(-hx, -hy, 0);
            fourCornersArray[1] = position + new Vector3(-hx, hy, 0);
            fourCornersArray[2] = position + new Vector3(hx, hy, 0);
            fourCornersArray[3] = position + new Vector3(hx, -hy, 0);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>
    /// The host's side of the engine: one call turns a frame (Start, Update, coroutines,
    /// OnPostRender on cameras, then destruction), Reset empties the scene.
    /// </summary>
    public static class Host
    {
        internal static List<Object> ms_listDestroy = new List<Object>();
        internal static List<Coroutine> ms_listCoroutine = new List<Coroutine>();

        public static void Frame(float fDeltaTime)
        {
            Time.deltaTime = fDeltaTime;
            // Only Start, Update, coroutine steps and OnPostRender are sent; Unity also runs
            // FixedUpdate, LateUpdate and OnGUI, which this stub never calls.
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.m_bStarted && IsLive(mb))
                {
                    mb.m_bStarted = true;
                    Call(mb, FindMethod(mb.GetType(), "Start", 0), null);
                }
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.m_bStarted && IsLive(mb))
                {
                    Call(mb, FindMethod(mb.GetType(), "Update", 0), null);
                }
            }
            foreach (Coroutine co in ms_listCoroutine.ToArray())
            {
                Step(co);
            }
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                foreach (MonoBehaviour mb in cam.gameObject.GetComponents<MonoBehaviour>())
                {
                    if (cam.enabled && IsLive(mb))
                    {
                        Call(mb, FindMethod(mb.GetType(), "OnPostRender", 0), null);
                    }
                }
            }
            foreach (Object obj in ms_listDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            ms_listDestroy.Clear();
            Input.keysUp.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.ms_listAll.ToArray())
            {
                DestroyNow(go);
            }
            ms_listDestroy.Clear();
            ms_listCoroutine.Clear();
            Shader.ms_listAll.Clear();
            Input.keysUp.Clear();
            Input.mouseButtons = new bool[3];
            Input.touches.Clear();
            Application.isQuitting = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.ms_listAll.ToArray())
            {
                list.AddRange(go.GetComponents<MonoBehaviour>());
            }
            return list;
        }

        static bool IsLive(MonoBehaviour mb)
        {
            return !mb.m_bDestroyed && mb.enabled && mb.m_bAwoken && mb.gameObject.activeInHierarchy;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!mb.m_bAwoken && go.activeInHierarchy)
                {
                    mb.m_bAwoken = true;
                    Call(mb, FindMethod(mb.GetType(), "Awake", 0), null);
                }
            }
            foreach (Transform child in go.transform.m_listChild.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void Step(Coroutine co)
        {
            try
            {
                // A coroutine resumes once per frame whatever it yields, so a yielded wait lasts a
                // single frame here. It is dropped when it finishes, throws or its owner is
                // destroyed, whereas Unity also stops it when the owner's object is deactivated.
                if (co.m_kOwner.m_bDestroyed || !co.m_kIter.MoveNext())
                {
                    ms_listCoroutine.Remove(co);
                }
            }
            catch (Exception ex)
            {
                ms_listCoroutine.Remove(co);
                Debug.Write(LogType.Exception, ex);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_bDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_listChild.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                go.transform.parent = null;
                // Unlike Unity, no OnDisable or OnDestroy message is sent to the destroyed
                // scripts.
                foreach (Component c in go.m_listComp)
                {
                    c.m_bDestroyed = true;
                }
                GameObject.ms_listAll.Remove(go);
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.m_listComp.Remove((Component)obj);
            }
            obj.m_bDestroyed = true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int iParamCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == iParamCount)
                    {
                        return mi;
                    }
                }
            }
            return null;
        }

        // An exception in a message is logged and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            if (mi == null)
            {
                return;
            }
            try
            {
                mi.Invoke(mb, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.Write(LogType.Exception, ex.InnerException);
            }
        }
    }
}
