// Stand-in for the Utage scenario engine's command base (namespace Utage): AdvCommand, the column names
// and AssetFile. The game derives its own commands from it (src/Utage/AdvCommandSound.cs); the parser
// builds a command of type "Utage.AdvCommand<Command>" from any loaded assembly for a scenario row.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public enum AdvColumnName
    {
        Command,
        Arg1,
        Arg2,
        Arg3,
        Arg4,
        Arg5,
        Arg6,
        Text,
    }

    public class AssetFile
    {
        readonly string fileName;

        public AssetFile(string fileName)
        {
            this.fileName = fileName;
        }

        public override string ToString() { return fileName; }
    }

    public abstract class AdvCommand
    {
        protected AdvCommand(StringGridRow row)
        {
            RowData = row;
        }

        public StringGridRow RowData { get; private set; }

        public abstract void DoCommand(AdvEngine engine);

        protected T ParseCell<T>(AdvColumnName name)
        {
            return RowData.ParseCell<T>(name.ToString());
        }

        protected T ParseCellOptional<T>(AdvColumnName name, T defaultVal)
        {
            return RowData.ParseCellOptional<T>(name.ToString(), defaultVal);
        }

        protected string ToErrorString(string msg)
        {
            return string.Format("{0}  <{1}:{2}> {3}", msg, RowData.Grid.Name, RowData.RowIndex, RowData);
        }

        protected AssetFile AddLoadFile(string path, AdvSoundSettingData settingData)
        {
            return new AssetFile(path);
        }
    }

    // Message sent by the SendMessageByName command; the stand-in only logs the row.
    public class AdvCommandSendMessageByName : AdvCommand
    {
        public AdvCommandSendMessageByName(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            Debug.Log("[Utage] SendMessageByName " + RowData);
        }
    }

    // Builds the command for a row by its Command column: type Utage.AdvCommand<name> with a
    // (StringGridRow, AdvSettingDataManager) constructor, looked up in the loaded assemblies.
    public static class AdvCommandParser
    {
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static AdvCommand CreateCommand(string commandName, StringGridRow row, AdvSettingDataManager dataManager)
        {
            Type type;
            if (!cache.TryGetValue(commandName, out type))
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = asm.GetType("Utage.AdvCommand" + commandName, false, true);
                    if (t != null && typeof(AdvCommand).IsAssignableFrom(t) && !t.IsAbstract) { type = t; break; }
                }
                cache[commandName] = type;
            }
            if (type == null) return null;
            return (AdvCommand)Activator.CreateInstance(type, row, dataManager);
        }
    }
}
