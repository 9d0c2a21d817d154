// The start: plays the engine's part (scenes, frames, input) for the game's own code and no more.
// Registers the Splash and Start scenes, loads Splash, runs frames and carries out typed commands
// (show, tap, click, type, wait, quit). Settings: GAME_SERVER_URL (default http://127.0.0.1:8080/),
// GAME_BUILD=dmm for the DMM build (default: the store build), GAME_DATA_DIR for saved data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
        public static bool Dmm = Environment.GetEnvironmentVariable("GAME_BUILD") == "dmm";

        static readonly Assembly GameAssembly = typeof(ScreenManager).Assembly;
        static readonly Dictionary<string, ScreenName> ScreenNameOf = new Dictionary<string, ScreenName>
        {
            { "HomeNewslist", ScreenName.HomeNewsList }, { "HomeMission", ScreenName.HomeMissoin },
            { "SerialCodeInput", ScreenName.SubMenuSerialCodeInput },
        };

        /// <summary>
        /// What the scene and the prefabs hold where a field's type says less than its use: "Class.field" gets a
        /// template carrying these components (a prefab that the game instantiates and then asks for them).
        /// </summary>
        static readonly Dictionary<string, Type[]> Templates = new Dictionary<string, Type[]>
        {
            { "Title.mModalTermOfServiceDialog", new[] { typeof(ModalTermOfServiceDialog) } },
        };

        /// <summary>The same for objects of the scene or prefab itself: "Class.field" gets a child carrying these components.</summary>
        static readonly Dictionary<string, Type[]> Children = new Dictionary<string, Type[]>
        {
            { "Title.mTitleAnimation", new[] { typeof(Animator) } },
        };

        /// <summary>Sets the fields of Holds on every component below root, then fills the rest (Engine.Fill).</summary>
        static void Prepare(GameObject root)
        {
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type[] types;
                    string key = field.DeclaringType.Name + "." + field.Name;
                    if (field.GetValue(component) as UnityEngine.Object != null) continue;
                    GameObject held = null;
                    if (Templates.TryGetValue(key, out types)) held = Engine.Template(field.Name, types);
                    else if (Children.TryGetValue(key, out types))
                    {
                        held = new GameObject(field.Name, types);
                        held.transform.SetParent(component.transform, false);
                    }
                    if (held == null) continue;
                    Engine.Fill(held);
                    field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)held : held.GetComponent(field.FieldType));
                }
            Engine.Fill(root);
        }

        public void Boot()
        {
            Define.isStore = !Dmm;
            Engine.RegisterScene("Splash", BuildSplash);
            Engine.RegisterScene("Start", BuildStart);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
            Engine.Run(3f);
            RunUntilIdle();
        }

        static void BuildSplash()
        {
            var go = new GameObject("Splash");
            go.AddComponent<Splash>();
            Prepare(go);
        }

        static void BuildStart()
        {
            string url = ServerUrl.TrimEnd('/') + "/";
            var api = new GameObject("APIManager").AddComponent<APIManager>();
            Set(api, "MasterURL", url + "exec");
            var abm = new GameObject("AssetBundleManger").AddComponent<AssetBundleManger>();
            Set(abm, "MasterURL", url + "AssetBundle");
            foreach (var type in new[] { typeof(IXVEBEXManager), typeof(SoundManager), typeof(TutorialManager), typeof(ResourceManager), typeof(UniversalMenu), typeof(Utage.customAB), typeof(GarviNo.PurchaseManager) })
                new GameObject(type.Name).AddComponent(type);
            var header = new GameObject("Header").AddComponent<Header>();
            header.gameObject.SetActive(false);
            var sm = new GameObject("ScreenManager").AddComponent<ScreenManager>();
            Set(sm, "headerHome", header);
            Set(sm, "headerMenu", header);
            Set(sm, "startScreen", ScreenName.Title);
            sm.screenList = GameAssembly.GetTypes()
                .Where(t => typeof(ScreenBase).IsAssignableFrom(t) && t != typeof(ScreenBase) && !t.IsAbstract)
                .Select(ScreenTemplate).Where(s => s != null).ToArray();
            foreach (var root in Engine.Roots.ToArray()) Prepare(root);
            IXVEBEXManager.instance.advEngineStarter.ServerUrl = url + "scenario/";
        }

        static ScreenBase ScreenTemplate(Type type)
        {
            ScreenName sn;
            if (!ScreenNameOf.TryGetValue(type.Name, out sn) && !Enum.TryParse(type.Name, out sn)) return null;
            var screen = (ScreenBase)Engine.Template(type.Name, type).GetComponent(type);
            screen.screenName = sn;
            Prepare(screen.gameObject);
            return screen;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>Runs frames until no request is under way for a second of game time (at most two minutes).</summary>
        public void RunUntilIdle()
        {
            int quiet = 0;
            for (int frame = 0; frame < 3600 && quiet < 30; frame++)
            {
                Engine.Step();
                if (Engine.NetworkRequests > 0 || UnityEngine.Object.FindObjectsOfType<APIRequest>().Length > 0) { quiet = 0; System.Threading.Thread.Sleep(2); }
                else quiet++;
            }
        }

        /// <summary>Carries out one typed command; returns false on quit.</summary>
        public bool Execute(string line, System.IO.TextWriter output)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string rest = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit": return false;
                case "show": output.Write(Show()); return true;
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "tap": Tap(rest); break;
                case "click": Click(rest); break;
                case "type": Type(rest); break;
                default: output.WriteLine("unknown command: " + parts[0]); return true;
            }
            RunUntilIdle();
            return true;
        }

        public string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in Engine.Roots.Where(r => r.activeInHierarchy)) Show(root.transform, 0, sb);
            return sb.ToString();
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy || !Interesting(t)) return;
            var line = new StringBuilder(new string(' ', depth * 2) + t.name);
            foreach (var own in t.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == GameAssembly)) line.Append(" <" + own.GetType().Name + ">");
            var text = t.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            if (t.GetComponent<Button>() != null) line.Append(" [button]");
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null) line.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            var input = t.GetComponent<InputField>();
            if (input != null) line.Append(" [input \"" + input.text + "\"]");
            sb.AppendLine(line.ToString());
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
        }

        static bool Interesting(Transform t)
        {
            var text = t.GetComponent<Text>();
            if ((text != null && !string.IsNullOrEmpty(text.text)) || t.GetComponent<Selectable>() != null) return true;
            if (t.GetComponents<MonoBehaviour>().Any(c => c.GetType().Assembly == GameAssembly && c.GetType().GetMethods().Any(m => m.DeclaringType == c.GetType() && m.Name.StartsWith("On")))) return true;
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeInHierarchy && Interesting(t.GetChild(i))) return true;
            return false;
        }

        static void Tap(string rest)
        {
            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int dot = words[0].LastIndexOf('.');
            string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
            var type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (type == null) { Debug.LogError("tap: no type " + typeName); return; }
            var target = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().LastOrDefault(c => c.gameObject.activeInHierarchy);
            if (target == null) { Debug.LogError("tap: no active " + typeName); return; }
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == words.Length - 1);
            if (method == null) { Debug.LogError("tap: no method " + words[0] + " with " + (words.Length - 1) + " arguments"); return; }
            var args = method.GetParameters().Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
            var result = method.Invoke(target, args);
            if (result is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
        }

        static object Convert(string word, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, word);
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static T FindActive<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy && (c.name == name || Path(c.transform).EndsWith("/" + name)));
        }

        static string Path(Transform t)
        {
            return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;
        }

        static void Click(string name)
        {
            var button = FindActive<Button>(name);
            if (button == null) { Debug.LogError("click: no active button " + name); return; }
            button.onClick.Invoke();
        }

        static void Type(string rest)
        {
            var words = rest.Split(new[] { ' ' }, 2);
            var input = FindActive<InputField>(words[0]);
            if (input == null) { Debug.LogError("type: no active input field " + words[0]); return; }
            input.text = words.Length > 1 ? words[1] : "";
            input.onEndEdit.Invoke(input.text);
        }
    }
}
