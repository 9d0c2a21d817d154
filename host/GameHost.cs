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
    public partial class GameHost
    {
        public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
        /// <summary>
        /// Only the exact, case-sensitive value selects this build; any other value, or none,
        /// leaves Dmm false. Boot copies the negation into Define.isStore.
        /// </summary>
        public static bool Dmm = Environment.GetEnvironmentVariable("GAME_BUILD") == "dmm";

        /// <summary>
        /// The assembly holding the game's own types. It is used to tell game components from
        /// engine and UI components, and to enumerate the screen types.
        /// </summary>
        static readonly Assembly GameAssembly = typeof(ScreenManager).Assembly;
        /// <summary>
        /// Covers only screen types whose class name differs from their ScreenName member. Every
        /// other screen type is matched by Enum.TryParse on its exact class name.
        /// </summary>
        static readonly Dictionary<string, ScreenName> ScreenNameOf = new Dictionary<string, ScreenName>
        {
            { "HomeNewslist", ScreenName.HomeNewsList }, { "HomeMission", ScreenName.HomeMissoin },
            { "SerialCodeInput", ScreenName.SubMenuSerialCodeInput },
        };

        /// <summary>
        /// What the prefabs and scenes held beyond what the fill rule gives (list entries, settings): per game type,
        /// an action run on each component of that type in the scenes and prefab templates that the host builds.
        /// The Holds.*.cs files add theirs with Hold (static fields of this partial class).
        /// </summary>
        static Dictionary<Type, List<Action<Component>>> holds;

        /// <summary>
        /// Returns true so the Holds files can chain registrations with &amp;&amp; into one static
        /// bool field. Every call returns true, so the &amp;&amp; never short-circuits and every
        /// registration in the chain runs.
        /// </summary>
        static bool Hold<T>(Action<T> action) where T : Component
        {
            // The dictionary is created on first use rather than by an initializer. The language
            // does not fix the order of static initializers across partial files, so an
            // initializer here could run after some Hold calls and discard them.
            if (holds == null) holds = new Dictionary<Type, List<Action<Component>>>();
            if (!holds.ContainsKey(typeof(T))) holds[typeof(T)] = new List<Action<Component>>();
            // The key is exactly typeof(T), and Prepare looks up component.GetType(). A hold
            // registered for a base class therefore never runs on instances of its subclasses.
            holds[typeof(T)].Add(c => action((T)c));
            return true;
        }

        /// <summary>Fills root (Engine.Fill), then runs the holds on it and on the prefab templates its fields point to.</summary>
        static void Prepare(GameObject root, HashSet<GameObject> seen = null)
        {
            // The set starts with the scene roots, so a field pointing at a scene root is never
            // prepared as a template. Recursive calls share this set, so each template is prepared
            // once and reference cycles terminate.
            seen = seen ?? new HashSet<GameObject>(Engine.Roots);
            seen.Add(root);
            // Filling comes first, so the holds below see the filled fields and objects.
            Engine.Fill(root);
            // Includes inactive children. The components are copied to an array first because
            // holds add children and components while the loop runs.
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == GameAssembly).ToArray())
            {
                List<Action<Component>> actions;
                // The holds run before this component's fields are read below. A template that a
                // hold stores in a field is therefore reached and prepared as well.
                if (holds != null && holds.TryGetValue(component.GetType(), out actions)) actions.ForEach(a => a(component));
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var target = field.GetValue(component);
                    var go = target is GameObject ? (GameObject)target : target is Component ? ((Component)target).gameObject : null;
                    // Only parentless objects (templates) are followed, since children are already
                    // covered by GetComponentsInChildren. Objects already in the set are skipped.
                    if (go != null && go.transform.parent == null && !seen.Contains(go)) Prepare(go, seen);
                }
            }
        }

        /// <summary>
        /// The order matters: Define.isStore is set and the banner resource is registered before
        /// any scene is loaded. The Splash scene then gets three seconds of game time, as "wait 3"
        /// would, before running until idle.
        /// </summary>
        public void Boot()
        {
            Define.isStore = !Dmm;
            var members = Engine.Template("BannerChara", typeof(BannerChara));
            // Four RotationCard templates, named "1" to "4".
            members.GetComponent<BannerChara>().BannerCharactersList = Enumerable.Range(1, 4).Select(id => Engine.Template(id.ToString(), typeof(RotationCard))).ToList();
            Engine.RegisterResource("Prefabs/BannerChara", members);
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

        /// <summary>
        /// The managers are created before the screen list and before Prepare runs over all roots.
        /// The ScreenManager gets the same inactive Header object for both its home and menu
        /// headers.
        /// </summary>
        static void BuildStart()
        {
            string url = ServerUrl.TrimEnd('/') + "/";
            var api = new GameObject("APIManager").AddComponent<APIManager>();
            Set(api, "MasterURL", url + "exec");
            var abm = new GameObject("AssetBundleManger").AddComponent<AssetBundleManger>();
            Set(abm, "MasterURL", url + "AssetBundle");
            // Each manager type gets its own GameObject, named after the type.
            foreach (var type in new[] { typeof(IXVEBEXManager), typeof(SoundManager), typeof(TutorialManager), typeof(ResourceManager), typeof(Utage.customAB), typeof(GarviNo.PurchaseManager) })
                new GameObject(type.Name).AddComponent(type);
            var header = new GameObject("Header").AddComponent<Header>();
            header.gameObject.SetActive(false);
            var sm = new GameObject("ScreenManager").AddComponent<ScreenManager>();
            Set(sm, "headerHome", header);
            Set(sm, "headerMenu", header);
            Set(sm, "startScreen", ScreenName.Title);
            // Every concrete ScreenBase subclass in the game assembly becomes a template. Types
            // with no matching ScreenName give null from ScreenTemplate and are dropped here.
            sm.screenList = GameAssembly.GetTypes()
                .Where(t => typeof(ScreenBase).IsAssignableFrom(t) && t != typeof(ScreenBase) && !t.IsAbstract)
                .Select(ScreenTemplate).Where(s => s != null).ToArray();
            // The roots are copied with ToArray, so the loop does not rely on the set staying
            // unchanged while holds run.
            foreach (var root in Engine.Roots.ToArray()) Prepare(root);
            // This is set last, after the managers and the Prepare pass above.
            IXVEBEXManager.instance.advEngineStarter.ServerUrl = url + "scenario/";
        }

        static ScreenBase ScreenTemplate(Type type)
        {
            ScreenName sn;
            // Example: type "HomeMission" maps to ScreenName.HomeMissoin through the table. A type
            // whose name is not a ScreenName member and not in the table returns null.
            if (!ScreenNameOf.TryGetValue(type.Name, out sn) && !Enum.TryParse(type.Name, out sn)) return null;
            var screen = (ScreenBase)Engine.Template(type.Name, type).GetComponent(type);
            screen.screenName = sn;
            Prepare(screen.gameObject);
            return screen;
        }

        static void Set(object target, string field, object value)
        {
            // Looks up an instance field by exact name on the runtime type. GetField with these
            // flags does not see private fields declared in base classes, so such a name gives a
            // null FieldInfo and a NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Runs frames until no request is under way for a second of game time (at most two minutes).</summary>
        public void RunUntilIdle()
        {
            // Thirty quiet frames make up the summary's second and 3600 frames its two minutes, so
            // each frame here stands for 1/30 s of game time.
            int quiet = 0;
            for (int frame = 0; frame < 3600 && quiet < 30; frame++)
            {
                Engine.Step();
                // Any live APIRequest object counts as work in progress and resets the quiet
                // count. The 2 ms real-time sleep keeps the loop from spinning at full speed while
                // a response is awaited.
                if (Engine.NetworkRequests > 0 || UnityEngine.Object.FindObjectsOfType<APIRequest>().Length > 0) { quiet = 0; System.Threading.Thread.Sleep(2); }
                else quiet++;
            }
        }

        /// <summary>Carries out one typed command; returns false on quit.</summary>
        public bool Execute(string line, System.IO.TextWriter output)
        {
            // Splits the line at the first run of spaces into a command word and the rest of the
            // line. A blank line does nothing and keeps the loop going.
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string rest = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit": return false;
                case "show": output.Write(Show()); return true;
                // The number is read in invariant culture, so "0.5" is accepted everywhere. A
                // value that does not parse throws FormatException out of Execute.
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "tap": Tap(rest); break;
                case "click": Click(rest); break;
                case "type": Type(rest); break;
                case "slide": Slide(rest); break;
                default: output.WriteLine("unknown command: " + parts[0]); return true;
            }
            // Only state-changing commands reach this point. "show", "quit" and unknown words
            // return before any frame runs.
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
            // A subtree is skipped whole if it is inactive, or if neither it nor any active
            // descendant is interesting.
            if (!t.gameObject.activeInHierarchy || !Interesting(t)) return;
            var line = new StringBuilder(new string(' ', depth * 2) + t.name);
            foreach (var own in t.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == GameAssembly)) line.Append(" <" + own.GetType().Name + ">");
            var text = t.GetComponents<Text>().FirstOrDefault();
            // Newlines are escaped so each object stays on a single output line.
            if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            if (t.GetComponents<Button>().FirstOrDefault() != null) line.Append(" [button]");
            var toggle = t.GetComponents<Toggle>().FirstOrDefault();
            if (toggle != null) line.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            var slider = t.GetComponents<Slider>().FirstOrDefault();
            if (slider != null) line.Append(" [slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]");
            var input = t.GetComponents<InputField>().FirstOrDefault();
            if (input != null) line.Append(" [input \"" + input.text + "\"]");
            sb.AppendLine(line.ToString());
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
        }

        static bool Interesting(Transform t)
        {
            var text = t.GetComponents<Text>().FirstOrDefault();
            if ((text != null && !string.IsNullOrEmpty(text.text)) || t.GetComponents<Selectable>().FirstOrDefault() != null) return true;
            // A game component counts if its own class declares a public method whose name starts
            // with "On". Inherited methods do not count.
            if (t.GetComponents<MonoBehaviour>().Any(c => c.GetType().Assembly == GameAssembly && c.GetType().GetMethods().Any(m => m.DeclaringType == c.GetType() && m.Name.StartsWith("On")))) return true;
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeInHierarchy && Interesting(t.GetChild(i))) return true;
            return false;
        }

        static void Tap(string rest)
        {
            // Expected form: "Type.Method arg1 arg2"; for example, "Gacha.SwitchingCategory" calls
            // that method on the last active Gacha with no arguments.
            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A word with no dot makes Substring throw ArgumentOutOfRangeException. An empty rest
            // throws IndexOutOfRangeException on words[0].
            int dot = words[0].LastIndexOf('.');
            string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
            var type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (type == null) { Debug.LogError("tap: no type " + typeName); return; }
            var target = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().LastOrDefault(c => c.gameObject.activeInHierarchy);
            if (target == null) { Debug.LogError("tap: no active " + typeName); return; }
            // Only public instance methods are matched, by name and argument count alone. If
            // several overloads have that count, the first one returned is used.
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == words.Length - 1);
            if (method == null) { Debug.LogError("tap: no method " + words[0] + " with " + (words.Length - 1) + " arguments"); return; }
            var args = method.GetParameters().Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
            try
            {
                var result = method.Invoke(target, args);
                // A method that returns an IEnumerator is started as a coroutine on the target, so
                // its steps run during later frames.
                if (result is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static object Convert(string word, Type type)
        {
            // Enum names are parsed case-sensitively. Other values go through ChangeType in
            // invariant culture.
            if (type.IsEnum) return Enum.Parse(type, word);
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The last active T of that name (or path end); NAME#k: the k-th of them in show order, from 1.</summary>
        static T FindActive<T>(string name) where T : Component
        {
            // Example: "OK#2" gives the second active "OK" in enumeration order. "Dialog/OK"
            // matches any object whose path ends in "/Dialog/OK". A text after "#" that is not a
            // number throws FormatException.
            var parts = name.Split('#');
            var found = UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && (c.name == parts[0] || Path(c.transform).EndsWith("/" + parts[0])));
            return parts.Length > 1 ? found.ElementAtOrDefault(int.Parse(parts[1]) - 1) : found.LastOrDefault();
        }

        static string Path(Transform t)
        {
            // Example: a child "OK" under root "Dialog" gives "/Dialog/OK".
            return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;
        }

        static void Click(string name)
        {
            // A toggle is looked up only when no active button has that name.
            var button = FindActive<Button>(name);
            var toggle = button == null ? FindActive<Toggle>(name) : null;
            // A toggle in a group is always switched on, mirroring a click on a grouped toggle. A
            // toggle with no group is flipped. Toggles are changed even when not interactable.
            if (toggle != null) { toggle.isOn = toggle.group != null || !toggle.isOn; return; }
            if (button == null) { Debug.LogError("click: no active button " + name); return; }
            // A disabled or non-interactable button is ignored silently, with no error logged.
            if (!button.interactable || !button.enabled) return;
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Slide(string rest)
        {
            // Expected form: "slide Name 0.5". With no value, words[1] throws
            // IndexOutOfRangeException.
            var words = rest.Split(new[] { ' ' }, 2);
            var slider = FindActive<Slider>(words[0]);
            if (slider == null) { Debug.LogError("slide: no active slider " + words[0]); return; }
            slider.value = float.Parse(words[1], CultureInfo.InvariantCulture);
        }

        static void Type(string rest)
        {
            // Everything after the name is kept as typed, spaces included. onEndEdit is then
            // invoked so listeners react as they would after a finished edit.
            var words = rest.Split(new[] { ' ' }, 2);
            var input = FindActive<InputField>(words[0]);
            if (input == null) { Debug.LogError("type: no active input field " + words[0]); return; }
            input.text = words.Length > 1 ? words[1] : "";
            input.onEndEdit.Invoke(input.text);
        }
    }
}
