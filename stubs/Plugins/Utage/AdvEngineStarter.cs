// Stand-in for the Utage scenario engine's AdvEngineStarter component (namespace Utage): ScenarioLoad()
// loads every chapter ServerUrl + ChapterNames[i] (see AdvDataManager.cs for the text form) into the
// AdvEngine on the same object, or the scene's one.
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public class AdvEngineStarter : MonoBehaviour
    {
        public enum StrageType
        {
            Local,
            Server,
            ServerAndLocalScenario,
            StreamingAssets,
            StreamingAssetsAndLocalScenario,
        }

        [SerializeField] StrageType strage = StrageType.Server;
        [SerializeField] bool useChapter = true;
        [SerializeField] string serverUrl = "";
        [SerializeField] List<string> chapterNames = new List<string> { "chapter.tsv" };

        public StrageType Strage { get { return strage; } }
        public bool UseChapter { get { return useChapter; } }
        public string ServerUrl { get { return serverUrl; } set { serverUrl = value; } }
        public List<string> ChapterNames { get { return chapterNames; } }

        public string GetDynamicStrageRoot()
        {
            return ServerUrl;
        }

        public void ScenarioLoad()
        {
            AdvEngine engine = GetComponent<AdvEngine>();
            if (engine == null) engine = FindObjectOfType<AdvEngine>();
            if (engine == null || string.IsNullOrEmpty(ServerUrl))
            {
                Debug.LogWarning("[Utage] ScenarioLoad: no engine or server url");
                return;
            }
            foreach (string name in chapterNames)
            {
                string url = ServerUrl + name;
                if (!engine.ExitsChapter(url)) engine.LoadChapter(url);
            }
        }
    }
}
