// Stand-in for Unity's scene bookkeeping: live objects, message sending (reflection, private methods too),
// activation changes, deferred destruction and the per-frame Start/Update/LateUpdate passes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectRegistry
    {
        private static readonly List<Object> s_Live = new();
        private static readonly HashSet<Object> s_LiveSet = new(ReferenceEqualityComparer.Instance);
        private static readonly List<Object> s_PendingDestroy = new();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new();

        internal static void Register(Object o) { if (s_LiveSet.Add(o)) s_Live.Add(o); }

        internal static void Unregister(Object o)
        {
            if (s_LiveSet.Remove(o)) s_Live.RemoveAt(s_Live.FindIndex(x => ReferenceEquals(x, o)));
        }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (Object o in s_Live.ToArray())
            {
                if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (!includeInactive && go != null && !go.activeInHierarchy) continue;
                yield return o;
            }
        }

        internal static void SetAssetState(GameObject root, bool isAsset)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (isAsset) { Unregister(go); go.m_Components.ForEach(Unregister); }
                else { Register(go); go.m_Components.ForEach(Register); }
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.m_Children) list.Add(child.gameObject);
            return list;
        }

        // ---- activation ----

        internal static List<(GameObject, bool)> CaptureActive(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            foreach (GameObject go in Subtree(root)) list.Add((go, go.activeInHierarchy));
            return list;
        }

        internal static void ApplyActiveChanges(List<(GameObject, bool)> before)
        {
            foreach ((GameObject go, bool was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now || go.m_Destroyed) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is not MonoBehaviour mb || mb.m_Destroyed) continue;
                    if (now) Activate(mb);
                    else Deactivate(mb, gameObjectDeactivated: true);
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Destroyed || !mb.isActiveAndEnabled || mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = true;
            Send(mb, "OnEnable");
        }

        // A ScriptableObject is live from its creation: Awake, then OnEnable.
        internal static void Awaken(ScriptableObject so)
        {
            Register(so);
            Send(so, "Awake");
            Send(so, "OnEnable");
        }

        internal static void Deactivate(MonoBehaviour mb, bool gameObjectDeactivated)
        {
            if (gameObjectDeactivated) Coroutines.StopAll(mb);
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Send(mb, "OnDisable");
        }

        // ---- messages ----

        internal static void Send(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, args);
                // Unity runs only some messages, such as Start, as coroutines, and not Awake,
                // Update or LateUpdate; this stub starts a coroutine for any message whose method
                // returns an IEnumerator while the script is active and enabled.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.isActiveAndEnabled)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_Messages[(type, name)] = found;
            return found;
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (Object o in s_Live) if (o is MonoBehaviour mb && !mb.m_Destroyed) list.Add(mb);
            return list;
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled) Send(mb, message, args);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                Send(mb, "Start");
            }
        }

        internal static void RunUpdate(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, message);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj) => s_PendingDestroy.Add(obj);

        internal static void ProcessPendingDestroys()
        {
            Object[] due = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (Object obj in due) if (!obj.m_Destroyed) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> tree = Subtree(go);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb) Deactivate(mb, gameObjectDeactivated: true);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb) SendOnDestroy(mb);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.m_Components) Kill(c);
                        Kill(g);
                    }
                    break;
                case Transform:
                    // Unity logs an error and leaves the Transform in place; this stub throws, and
                    // after Destroy that happens in ProcessPendingDestroys during
                    // FrameRunner.Step.
                    throw new InvalidOperationException("Destroying the Transform component is not permitted; destroy the GameObject.");
                case Component comp:
                    if (comp is MonoBehaviour b)
                    {
                        Deactivate(b, gameObjectDeactivated: true);
                        SendOnDestroy(b);
                    }
                    comp.gameObject?.m_Components.Remove(comp);
                    Kill(comp);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    Kill(so);
                    break;
                default:
                    Kill(obj);
                    break;
            }
        }

        // Only a script that woke gets OnDestroy; its destroyCancellationToken is cancelled just before.
        private static void SendOnDestroy(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) return;
            mb.CancelDestroyToken();
            Send(mb, "OnDestroy");
        }

        private static void Kill(Object o)
        {
            o.m_Destroyed = true;
            Unregister(o);
            if (o is MonoBehaviour mb) mb.CancelDestroyToken();
        }

        // Destroys every live object (scene objects and ScriptableObjects) at once, newest first, so objects
        // made by others (pooled instances, bridges) go before the scopes that made them.
        internal static void DestroyAll()
        {
            s_PendingDestroy.Clear();
            Object[] live = s_Live.ToArray();
            Array.Reverse(live);
            foreach (Object o in live)
            {
                if (o.m_Destroyed) continue;
                if (o is GameObject go && go.transform.parent == null) DestroyNow(go);
                else if (o is ScriptableObject) DestroyNow(o);
            }
            s_Live.Clear();
            s_LiveSet.Clear();
        }

        internal static void DestroySceneRoots()
        {
            Object[] live = s_Live.ToArray();
            Array.Reverse(live);
            foreach (Object o in live)
                if (o is GameObject go && !go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    DestroyNow(go);
        }
    }
}
