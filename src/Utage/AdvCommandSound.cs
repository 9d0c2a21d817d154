/*
 * Script commands that play background music and sound effects. Each constructor reads the label
 * and options from its row, checks the label against the sound settings and registers the file for
 * loading. DoCommand later hands the stored values to the engine's sound manager.
 */
using UnityEngine;

namespace Utage
{
    //BGMを再生
    internal class AdvCommandBgm : AdvCommand
    {
        AssetFile file;


        //ボリューム
        float volume;

        //フェードイン時間
        float fadeInTime;

        //フェードアウト時間
        float fadeOutTime;

        //スキップ中に処理終了させるならtrue
        bool end_f;


        public AdvCommandBgm(StringGridRow row, AdvSettingDataManager dataManager) :
            base(row)
        {
            //BGMファイルの取得
            string label = ParseCell<string>(AdvColumnName.Arg1);
            // An unknown label is only logged, and the file is still registered through
            // AddLoadFile with whatever path and data the settings return.
            if (!dataManager.SoundSetting.Contains(label, SoundType.Bgm))
            {
                Debug.LogError(ToErrorString(label + " is not contained in file setting"));
            }
            file = AddLoadFile(dataManager.SoundSetting.LabelToFilePath(label, SoundType.Bgm), dataManager.SoundSetting.FindData(label));

            //ボリューム
            volume = BL.SoundManager.instance.volume.bgm;
            //フェードアウト時間
            fadeOutTime = ParseCellOptional<float>(AdvColumnName.Arg5, 0.2f);

            // Fade-out comes from Arg5 with a 0.2 second default, and fade-in comes from Arg6 with
            // no fade by default. The volume is not read from the row but copied once from
            // BL.SoundManager.instance.volume.bgm when the command is built.
            fadeInTime = ParseCellOptional<float>(AdvColumnName.Arg6, 0.0f);
        }

        public override void DoCommand(AdvEngine engine)
        {
            engine.SoundManager.PlayBgm(file, volume, fadeInTime, fadeOutTime);
        }
    }
    internal class AdvCommandSe : AdvCommand
    {
        string label; //SEのラベル

        AssetFile file;


        //ボリューム
        float volume;

        //ループ再生するならtrue
        bool isLoop;

        //スキップ中に処理終了させるならtrue
        bool end_f;


        public AdvCommandSe(StringGridRow row, AdvSettingDataManager dataManager) :
            base(row)
        {
            //SEファイルの取得
            label = ParseCell<string>(AdvColumnName.Arg1);

            if (!dataManager.SoundSetting.Contains(label, SoundType.Se))
            {
                Debug.LogError(ToErrorString(label + " is not contained in file setting"));
            }

            //ループ再生するならtrue
            isLoop = ParseCellOptional<bool>(AdvColumnName.Arg2, false);

            //ボリューム
            volume = ParseCellOptional<float>(AdvColumnName.Arg3, 1.0f);
            file = AddLoadFile(dataManager.SoundSetting.LabelToFilePath(label, SoundType.Se), dataManager.SoundSetting.FindData(label));
        }

        public override void DoCommand(AdvEngine engine)
        {
            // While the page is skipping, the effect is dropped unless SkipVoiceAndSe is set.
            // Otherwise it is added alongside any sounds already playing, keyed by its label, and
            // it loops if Arg2 was true.
            if (engine.Page.CheckSkip() == true)
            {
                if (engine.Config.SkipVoiceAndSe == false)
                {
                    return;
                }
            }
            engine.SoundManager.PlaySe(file, volume, label, SoundPlayMode.Add, isLoop);
        }
 
    }
}
