// Stand-in for the Utage scenario engine's data (namespace Utage): AdvDataManager, AdvSettingDataManager,
// the sound setting and AdvScenarioData. A chapter is a tab-separated text file made of sheets:
//   [SheetName]            starts a sheet; the next line is its header row
//   Sheet "Sound":         header Label, Type (Bgm/Se), FileName
//   Any other sheet:       a scenario whose label is the sheet name; header Command, Arg1..Arg6, Text
// Empty lines and lines starting with "//" are skipped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public enum SoundType
    {
        Bgm,
        Se,
    }

    public class AdvSoundSettingData
    {
        public string Label { get; private set; }
        public SoundType Type { get; private set; }
        public string FilePath { get; private set; }

        public AdvSoundSettingData(string label, SoundType type, string filePath)
        {
            Label = label;
            Type = type;
            FilePath = filePath;
        }
    }

    public class AdvSoundSetting
    {
        readonly Dictionary<string, AdvSoundSettingData> list = new Dictionary<string, AdvSoundSettingData>();

        internal void Add(AdvSoundSettingData data)
        {
            list[data.Label] = data;
        }

        public bool Contains(string label, SoundType type)
        {
            AdvSoundSettingData data = FindData(label);
            return data != null && data.Type == type;
        }

        public string LabelToFilePath(string label, SoundType type)
        {
            AdvSoundSettingData data = FindData(label);
            return data != null ? data.FilePath : label;
        }

        public AdvSoundSettingData FindData(string label)
        {
            AdvSoundSettingData data;
            return label != null && list.TryGetValue(label, out data) ? data : null;
        }
    }

    /// <summary>
    /// Holds no layers, while Utage's layer setting carries the entries of the layer sheet.
    /// </summary>
    public class AdvLayerSetting
    {
    }

    public class AdvSettingDataManager
    {
        public AdvSoundSetting SoundSetting { get; private set; }
        public AdvLayerSetting LayerSetting { get; private set; }
        public AdvParamManager DefaultParam { get; private set; }

        public AdvSettingDataManager()
        {
            SoundSetting = new AdvSoundSetting();
            LayerSetting = new AdvLayerSetting();
            DefaultParam = new AdvParamManager();
        }
    }

    public class AdvScenarioData
    {
        public string Name { get; private set; }
        public StringGrid Grid { get; private set; }

        public AdvScenarioData(StringGrid grid)
        {
            Name = grid.Name;
            Grid = grid;
        }
    }

    public class AdvDataManager
    {
        readonly Dictionary<string, AdvScenarioData> scenarios = new Dictionary<string, AdvScenarioData>();
        readonly List<string> chapters = new List<string>();

        public AdvSettingDataManager SettingDataManager { get; private set; }

        public AdvDataManager()
        {
            SettingDataManager = new AdvSettingDataManager();
        }

        public AdvScenarioData FindScenarioData(string label)
        {
            AdvScenarioData data;
            if (label == null) return null;
            return scenarios.TryGetValue(label.TrimStart('*'), out data) ? data : null;
        }

        /// <summary>
        /// Starts no download, while Utage's DownloadAll begins fetching the resource files that
        /// the loaded scenarios use.
        /// </summary>
        public void DownloadAll()
        {
        }

        internal bool HasChapter(string url)
        {
            return chapters.Contains(url);
        }

        internal void AddChapter(string url, string text)
        {
            StringGrid grid = null;
            bool expectHeader = false;
            int rowIndex = 0;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                rowIndex++;
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.StartsWith("//")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    AddSheet(grid);
                    grid = new StringGrid(line.Substring(1, line.Length - 2).Trim(), new string[0]);
                    expectHeader = true;
                    continue;
                }
                if (grid == null) continue;
                string[] cells = line.Split('\t');
                if (expectHeader)
                {
                    grid = new StringGrid(grid.Name, cells);
                    expectHeader = false;
                    continue;
                }
                grid.Rows.Add(new StringGridRow(grid, rowIndex, cells));
            }
            AddSheet(grid);
            chapters.Add(url);
            Debug.Log(string.Format("[Utage] chapter loaded {0}: {1} scenario(s)", url, scenarios.Count));
        }

        void AddSheet(StringGrid grid)
        {
            if (grid == null) return;
            if (string.Equals(grid.Name, "Sound", StringComparison.OrdinalIgnoreCase))
            {
                foreach (StringGridRow row in grid.Rows)
                {
                    SettingDataManager.SoundSetting.Add(new AdvSoundSettingData(
                        row.ParseCell<string>("Label"), row.ParseCell<SoundType>("Type"), row.ParseCellOptional<string>("FileName", row.ParseCell<string>("Label"))));
                }
                return;
            }
            scenarios[grid.Name] = new AdvScenarioData(grid);
        }
    }
}
