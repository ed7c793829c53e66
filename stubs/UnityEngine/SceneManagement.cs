// Stand-in for Unity's SceneManager: scenes are built by code registered under their names (the start registers them).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending, active = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            // An unregistered name throws here, while Unity only logs an error for a scene that is
            // not in the build.
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            pending = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = active };

        internal static void LoadPending()
        {
            if (pending == null) return;
            string sceneName = pending;
            pending = null;
            Engine.ClearScene();
            Engine.BeginLoad();
            builders[sceneName]();
            active = sceneName;
            Engine.EndLoad();
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(new Scene { name = sceneName }, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            pending = null;
            active = "";
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                if (handler.Target is Object o && !o) sceneLoaded -= handler;
        }
    }
}
