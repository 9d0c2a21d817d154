/*
 * Holds current music, effect and voice volume levels and can copy them into matching base fields.
 */
namespace BL
{
    [System.Serializable]
    public class SoundVolume
    {
        public float bgm;
        public float se;
        public float voice;

        public float bgmBase;
        public float seBase;
        public float voiceBase;

        /// <summary>
        /// Overwrites each base field with its current value, replacing any earlier snapshot.
        /// </summary>
        public void backup()
        {
            bgmBase = bgm;
            seBase = se;
            voiceBase = voice;
        }
    }
}
