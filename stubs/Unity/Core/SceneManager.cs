// Stand-in for UnityEngine.SceneManagement: a scene is the view Resources/Scenes/<Name>.prefab, the build list is Resources/Scenes/BuildSettings.txt.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static List<string> list;
        static int pending = -1, opIndex;
        static AsyncOperation op;

        static List<string> Build
        {
            get
            {
                if (list != null) return list;
                var f = Path.Combine(Engine.ResourcesRoot, "Scenes", "BuildSettings.txt");
                return list = File.Exists(f) ? File.ReadAllLines(f).Select(l => l.Trim()).Where(l => l.Length > 0).ToList() : new List<string>();
            }
        }

        public static void LoadScene(int sceneBuildIndex) { if (Check(sceneBuildIndex, sceneBuildIndex.ToString())) pending = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { int i = Index(sceneName); if (Check(i, sceneName)) pending = i; }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Async(sceneBuildIndex, sceneBuildIndex.ToString()); }

        static int Index(string name) { return Build.FindIndex(s => s == name || s == Path.GetFileNameWithoutExtension(name)); }
        static bool Check(int index, string label)
        {
            if (index >= 0 && index < Build.Count) return true;
            Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }
        static AsyncOperation Async(int index, string label)
        {
            if (!Check(index, label)) return null;
            opIndex = index;
            // A second async load replaces this one, whose operation then never finishes, unlike
            // Unity, which queues async loads and completes each in turn.
            return op = new AsyncOperation();
        }

        internal static void Reset() { list = null; pending = -1; op = null; }
        /// <summary>Pending loads happen at the end of a frame; an async load reaches 0.9 first and waits for allowSceneActivation.</summary>
        internal static void EndOfFrame()
        {
            if (pending >= 0)
            {
                int i = pending;
                pending = -1;
                LoadNow(i);
            }
            else if (op != null)
            {
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation)
                {
                    var o = op;
                    op = null;
                    LoadNow(opIndex);
                    o.progress = 1;
                    o.isDone = true;
                }
            }
        }
        /// <summary>Destroys the roots not kept by DontDestroyOnLoad and builds the scene's view.</summary>
        internal static void LoadNow(int index)
        {
            if (!Check(index, index.ToString())) return;
            foreach (var r in Engine.Roots)
                if (!r.keep) Engine.DestroyLogged(r);
            var view = Resources.LoadView("Scenes/" + Build[index]);
            if (view == null) Debug.LogError("Scene view Scenes/" + Build[index] + ".prefab is missing.");
            else Cloner.Clone(view, null, false, null, null, "");
        }
    }
}
