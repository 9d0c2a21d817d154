// Stand-in for the Unity engine's player loop and scene loading: the host-facing API (UnityEngine.Engine,
// not a Unity type). The host registers scene builders, runs frames and reads the live roots; tests call
// Reset between cases. The frame loop, life cycle, coroutines, cloning and the fill rule live in the
// partial files under Core/ (EngineLoop.cs, EngineObjects.cs).
//
// THE FILL RULE (Engine.Fill): scenes and prefabs are not written, so where the game's objects come from
// an asset (a scene the host builds, a prefab template, a Resources.Load or AssetBundle prefab), every
// serialized field (public or [SerializeField], not [NonSerialized], not static/readonly) of every
// component in the hierarchy that is still null gets what a saved prefab would hold:
//   - a GameObject field: a new child GameObject named after the field;
//   - a Component field (non-abstract type): a new child GameObject named after the field carrying that
//     component (Transform/RectTransform: the child's own transform);
//   - a field whose name contains "prefab" (any case) and whose type is GameObject or a Component: a
//     template instead, i.e. a GameObject outside the scene (never updated, not found by Find), with the
//     component when the field is a component type; Instantiate makes live copies of it;
//   - a ScriptableObject field: a new instance; any other engine asset type (Sprite, Texture2D, AudioClip,
//     Material, TextAsset, Font, ...): a blank object of that type named after the field;
//   - strings become "", arrays and List<T> of serializable types become empty, [Serializable] classes a
//     new instance, as Unity's loader leaves them; elements already in lists are filled likewise.
// A GameObject that the fill rule makes (or a prefab placeholder) stands for an object whose other components
// are unknown: asking it for a component (GetComponent) that it lacks adds that component, filled, as the
// prefab would have held it; its clones keep that rule.
// The objects created are filled in turn (fields of a filled child's components, etc.) down to depth 4,
// each object once. Fill is called by the host's scene builders and by Resources.Load / AssetBundle
// LoadAsset of component prefabs; runtime AddComponent fills nothing. Fields of the engine's own UI
// components are filled only when public or [SerializeField].
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Game time of one frame (Time.deltaTime at timeScale 1).</summary>
        public static float FrameTime = 1f / 30f;

        static string s_DataPath, s_ResourcesPath;

        /// <summary>Folder for PlayerPrefs and Application.persistentDataPath (env GAME_DATA_DIR, default ./gamedata).</summary>
        public static string DataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    s_DataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "gamedata") : env);
                }
                return s_DataPath;
            }
            set { s_DataPath = value == null ? null : Path.GetFullPath(value); PlayerPrefs.Reload(); }
        }

        /// <summary>The game's Resources folder (default: "Resources" beside the running assembly).</summary>
        public static string ResourcesPath
        {
            get => s_ResourcesPath ?? (s_ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources"));
            set { s_ResourcesPath = value; Resources.ClearCache(); }
        }

        /// <summary>Network requests under way (WWW, the HTTP plug-in): the host waits for them before the next command.</summary>
        public static int NetworkRequests;

        /// <summary>The builder creates the scene's root GameObjects; lifecycle calls wait until it returns.</summary>
        public static void RegisterScene(string name, Action build) => s_SceneBuilders[name] = build;

        /// <summary>What Resources.Load(path) returns for a path the Resources folder doesn't hold (e.g. a prefab template).</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        /// <summary>A GameObject outside the scene (a prefab template) carrying the given components.</summary>
        public static GameObject Template(string name, params Type[] components) => NewTemplate(name, components);

        /// <summary>The live root objects of the scene (DontDestroyOnLoad ones included).</summary>
        public static IEnumerable<GameObject> Roots => s_Roots.ToArray();

        /// <summary>Runs one frame.</summary>
        public static void Step() => RunFrame();

        /// <summary>Runs frames for that much game time (unscaled).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++) RunFrame();
        }

        /// <summary>The fill rule (see top of file).</summary>
        public static void Fill(GameObject root) => FillHierarchy(root);

        /// <summary>Destroys everything and clears registries and time, so a test can start again.</summary>
        public static void Reset() => ResetAll();
    }
}
