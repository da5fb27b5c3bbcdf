// Stand-in for Unity's player loop (stand-in API used by the example and the tests). One Step: advance Time,
// update the default ECS world, Start/Update/coroutines/LateUpdate of live scripts, pending UniTask
// continuations, tweens, gizmo drawing, then end-of-frame destruction.
using System;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameRunner
    {
        private static readonly Dictionary<Assembly, List<(MethodInfo, RuntimeInitializeLoadType)>> s_InitMethods = new();
        private static bool s_SceneLoadedMethodsRun;
        private static bool s_UnloadRequested;

        internal static bool InFrame { get; private set; }

        public static void Step(float deltaTime = 1f / 60f)
        {
            if (!s_SceneLoadedMethodsRun)
            {
                s_SceneLoadedMethodsRun = true;
                RunInitializeMethods(afterSceneLoad: true);
            }
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                // Unity runs the world's system groups at separate points of the player loop; this
                // stub updates the whole world at once, before any Start or Update of the frame.
                Unity.Entities.World.DefaultGameObjectInjectionWorld?.Update();
                ObjectRegistry.RunStarts();
                ObjectRegistry.RunUpdate("Update");
                Coroutines.Tick();
                ObjectRegistry.RunUpdate("LateUpdate");
                UniTaskLoop.RunPending();
                TweenRunner.Tick();
                Gizmos.Clear();
                // Unity sends OnDrawGizmos only in the editor, while its views are drawn; this
                // stub sends it at every Step to each started, active and enabled script.
                ObjectRegistry.RunUpdate("OnDrawGizmos");
                if (s_UnloadRequested)
                {
                    s_UnloadRequested = false;
                    ObjectRegistry.DestroySceneRoots();
                }
                ObjectRegistry.ProcessPendingDestroys();
            }
            finally
            {
                InFrame = false;
            }
        }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        // Destroys all live objects and clears Time, UniTask queue, tweens, input, gizmos, Debug.Logs, unsaved
        // PlayerPrefs and the default world (disposed), then runs the [RuntimeInitializeOnLoadMethod]s that come before a
        // scene load (static resets).
        public static void Reset()
        {
            ObjectRegistry.DestroyAll();
            Coroutines.Clear();
            Time.Reset();
            UniTaskLoop.Reset();
            TweenRunner.Reset();
            InputState.Reset();
            Gizmos.Clear();
            Gizmos.color = Color.white;
            lock (Debug.Logs) Debug.Logs.Clear();
            PlayerPrefs.Reset();
            SceneManager.Reset();
            Unity.Entities.World.DefaultGameObjectInjectionWorld?.Dispose();
            Unity.Entities.World.DefaultGameObjectInjectionWorld = null;
            s_UnloadRequested = false;
            s_SceneLoadedMethodsRun = false;
            RunInitializeMethods(afterSceneLoad: false);
        }

        // Unity sends these when the application loses/regains focus on mobile and when it quits.
        public static void SendApplicationPause(bool paused) => ObjectRegistry.SendToAll("OnApplicationPause", paused);
        public static void SendApplicationQuit() => ObjectRegistry.SendToAll("OnApplicationQuit");

        internal static void RequestSceneUnload() => s_UnloadRequested = true;

        private static void RunInitializeMethods(bool afterSceneLoad)
        {
            var due = new List<(MethodInfo m, RuntimeInitializeLoadType type)>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var entry in InitMethodsOf(asm))
                    if ((entry.Item2 == RuntimeInitializeLoadType.AfterSceneLoad) == afterSceneLoad) due.Add(entry);
            // SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad, AfterSceneLoad.
            int Rank(RuntimeInitializeLoadType t) => t switch
            {
                RuntimeInitializeLoadType.SubsystemRegistration => 0,
                RuntimeInitializeLoadType.AfterAssembliesLoaded => 1,
                RuntimeInitializeLoadType.BeforeSplashScreen => 2,
                RuntimeInitializeLoadType.BeforeSceneLoad => 3,
                _ => 4
            };
            due.Sort((a, b) => Rank(a.type).CompareTo(Rank(b.type)));
            foreach ((MethodInfo m, _) in due)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        private static List<(MethodInfo, RuntimeInitializeLoadType)> InitMethodsOf(Assembly asm)
        {
            lock (s_InitMethods)
            {
                if (s_InitMethods.TryGetValue(asm, out var cached)) return cached;
                var list = new List<(MethodInfo, RuntimeInitializeLoadType)>();
                string stubs = typeof(Object).Assembly.GetName().Name;
                bool relevant = asm == typeof(Object).Assembly || Array.Exists(asm.GetReferencedAssemblies(), n => n.Name == stubs);
                if (relevant && !asm.IsDynamic)
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                    foreach (Type t in types)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } attr && !t.ContainsGenericParameters)
                                list.Add((m, attr.loadType));
                }
                return s_InitMethods[asm] = list;
            }
        }
    }
}
