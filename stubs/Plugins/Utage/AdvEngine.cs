// Stand-in for the Utage scenario engine's AdvEngine component (namespace Utage): holds the loaded chapters;
// JumpScenario(label) plays that scenario one row per frame from Update (Bgm/Se and other command rows run
// the command built by AdvCommandParser, text rows are logged) and IsEndScenario is true once it has run.
// As a reader can't tap on while the game loads (its loading overlay blocks input), the row after a text
// row comes only once no network request has been pending for ReadFrames frames.
using System;
using System.Collections;
using System.Net.Http;
using UnityEngine;

namespace Utage
{
    public class AdvEngine : MonoBehaviour
    {
        [NonSerialized] AdvDataManager dataManager;
        [NonSerialized] AdvScenarioPlayer scenarioPlayer;
        [NonSerialized] AdvConfig config;
        [NonSerialized] AdvPage page;
        [NonSerialized] AdvGraphicManager graphicManager;
        [NonSerialized] AdvParamManager param;

        public AdvDataManager DataManager { get { return dataManager ?? (dataManager = new AdvDataManager()); } }
        public AdvScenarioPlayer ScenarioPlayer { get { return scenarioPlayer ?? (scenarioPlayer = new AdvScenarioPlayer()); } }
        public AdvConfig Config { get { return config ?? (config = new AdvConfig()); } }
        public AdvPage Page { get { return page ?? (page = new AdvPage(this)); } }
        public AdvGraphicManager GraphicManager { get { return graphicManager ?? (graphicManager = new AdvGraphicManager()); } }
        public AdvParamManager Param { get { return param ?? (param = new AdvParamManager()); } }
        public SoundManager SoundManager { get { return SoundManager.GetInstance(); } }

        public bool IsEndScenario { get { return !ScenarioPlayer.MainThread.IsPlaying; } }

        public void JumpScenario(string label)
        {
            AdvScenarioData data = DataManager.FindScenarioData(label);
            if (data == null)
            {
                Debug.LogError("[Utage] scenario not found: " + label);
                ScenarioPlayer.EndScenario();
                return;
            }
            Debug.Log("[Utage] start scenario " + data.Name);
            ScenarioPlayer.Start(data);
        }

        public bool ExitsChapter(string url)
        {
            return DataManager.HasChapter(url);
        }

        /// <summary>
        /// The chapter is fetched and parsed before the first MoveNext returns, which can block the
        /// calling thread for up to the 30 s timeout. Utage's coroutine spreads the download over
        /// frames instead.
        /// </summary>
        public IEnumerator LoadChapterAsync(string url)
        {
            LoadChapter(url);
            yield break;
        }

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // Fetches the chapter text from url and adds its sheets. Runs to the end before it returns.
        internal void LoadChapter(string url)
        {
            try
            {
                string text = http.GetStringAsync(url).GetAwaiter().GetResult();
                DataManager.AddChapter(url, text);
            }
            catch (Exception e)
            {
                Debug.LogError("[Utage] chapter load failed " + url + ": " + e.Message);
            }
        }

        void Update()
        {
            ScenarioPlayer.Update(this);
        }
    }

    public class AdvScenarioThread
    {
        public bool IsPlaying { get; internal set; }
    }

    public class AdvScenarioPlayer
    {
        public AdvScenarioThread MainThread { get; private set; }
        AdvScenarioData current;
        int rowIndex;
        const int ReadFrames = 10;
        int read;

        public AdvScenarioPlayer()
        {
            MainThread = new AdvScenarioThread();
        }

        internal void Start(AdvScenarioData data)
        {
            current = data;
            rowIndex = 0;
            MainThread.IsPlaying = true;
        }

        public void EndScenario()
        {
            if (current != null) Debug.Log("[Utage] end scenario " + current.Name);
            current = null;
            MainThread.IsPlaying = false;
        }

        internal void Update(AdvEngine engine)
        {
            if (!MainThread.IsPlaying) return;
            read = Engine.NetworkRequests > 0 ? 0 : read + 1;
            if (read < ReadFrames) return;
            if (current == null || rowIndex >= current.Grid.Rows.Count)
            {
                EndScenario();
                return;
            }
            StringGridRow row = current.Grid.Rows[rowIndex++];
            string command = row.ParseCellOptional<string>("Command", string.Empty);
            if (command.Length == 0)
            {
                string name = row.ParseCellOptional<string>("Arg1", string.Empty);
                Debug.Log("[Utage] " + (name.Length > 0 ? name + ": " : string.Empty) + row.ParseCellOptional<string>("Text", string.Empty));
                read = 0;
                return;
            }
            if (command.StartsWith("*")) return;
            try
            {
                AdvCommand cmd = AdvCommandParser.CreateCommand(command, row, engine.DataManager.SettingDataManager);
                if (cmd == null)
                {
                    Debug.Log("[Utage] command " + row);
                    return;
                }
                cmd.DoCommand(engine);
            }
            catch (Exception e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    public class AdvConfig
    {
        public bool IsSkip { get; set; }
        public bool SkipVoiceAndSe { get; set; }
        public bool IsTitleFade { get; set; }
        public bool IsTitlePop { get; set; }
    }

    public class AdvPage
    {
        readonly AdvEngine engine;

        public AdvPage(AdvEngine engine)
        {
            this.engine = engine;
        }

        public bool CheckSkip()
        {
            return engine.Config.IsSkip;
        }

        public bool EnableSkip()
        {
            // Always true in this stub, while Utage's answer depends on its skip settings.
            return true;
        }
    }

    public class AdvGraphicManager
    {
        /// <summary>
        /// Rebuilds nothing, while Utage's graphic manager recreates its layers from the given
        /// setting.
        /// </summary>
        public void Remake(AdvLayerSetting setting)
        {
        }
    }

    public class AdvParamManager
    {
        /// <summary>
        /// Copies nothing, so the params keep their current values, while Utage resets them to the
        /// defaults held in src.
        /// </summary>
        public void InitDefaultAll(AdvParamManager src)
        {
        }
    }
}
