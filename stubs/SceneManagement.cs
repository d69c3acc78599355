// Stand-in for the game engine's scene manager (see README): scenes are registered with Host in
// build order, each a name and the code that creates its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    /// <summary>Valid only while the scene it names is loaded.</summary>
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action create)> s_build = new List<(string, Action)>();
        internal static readonly List<string> s_loaded = new List<string>();
        internal static string s_active;
        /// <summary>The scene whose objects are being created, if any.</summary>
        internal static string s_loading;

        public static int sceneCountInBuildSettings { get { return s_build.Count; } }

        public static Scene GetActiveScene() { return new Scene(s_active); }

        public static Scene GetSceneByName(string name) { return s_loaded.Contains(name) ? new Scene(name) : default(Scene); }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < s_build.Count ? GetSceneByName(s_build[buildIndex].name) : default(Scene);
        }

        public static void SetActiveScene(Scene scene)
        {
            if (!s_loaded.Contains(scene.name))
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            s_active = scene.name;
        }

        /// <summary>Progress rises over four frames; then the scene is loaded and its objects are created.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return LoadSceneAsync(s_build.FindIndex(s => s.name == sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_build.Count)
                throw new ArgumentException("Scene " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
            return new AsyncOperation(0.25f, () => Load(sceneBuildIndex));
        }

        /// <summary>Destroys the scene's objects, not those given to DontDestroyOnLoad.</summary>
        public static void UnloadScene(string sceneName)
        {
            s_loaded.Remove(sceneName);
            foreach (GameObject go in Host.s_objects.Where(go => go.m_scene == sceneName)) Object.Destroy(go);
            if (s_active == sceneName) s_active = s_loaded.FirstOrDefault();
        }

        internal static void Load(int buildIndex)
        {
            s_loading = s_build[buildIndex].name;
            s_loaded.Add(s_loading);
            try
            {
                s_build[buildIndex].create();
            }
            finally
            {
                s_loading = null;
            }
        }
    }
}
