// Stand-in for the Utage scenario engine's SoundManager (namespace Utage): keeps the volumes the game sets
// and logs the BGM/SE that scenario commands ask for; nothing is played.
using UnityEngine;

namespace Utage
{
    public enum SoundPlayMode
    {
        Add,
    }

    public class SoundManager
    {
        static SoundManager instance;

        public static SoundManager GetInstance()
        {
            return instance ?? (instance = new SoundManager());
        }

        public float BgmVolume { get; set; } = 1f;
        public float SeVolume { get; set; } = 1f;
        public float VoiceVolume { get; set; } = 1f;

        public void PlayBgm(AssetFile file, float volume, float fadeInTime, float fadeOutTime)
        {
            Debug.Log(string.Format("[Utage] Bgm {0} volume {1} fade in {2} out {3}", file, volume, fadeInTime, fadeOutTime));
        }

        public void PlaySe(AssetFile file, float volume, string label, SoundPlayMode mode, bool isLoop)
        {
            Debug.Log(string.Format("[Utage] Se {0} ({1}) volume {2} loop {3}", file, label, volume, isLoop));
        }
    }
}
