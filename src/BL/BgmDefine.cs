/*
 * Holds BGM times in seconds: SoundManager starts a clip at startTime and, once a positive endTime
 * is reached, seeks back to loopTime; BgmInfo pairs a BGM id with them.
 */
namespace BL
{
    /// <summary>
    /// BGM定義
    /// </summary>
    public class BgmDefine
    {
        public float startTime;
        public float endTime;
        public float loopTime;

        public BgmDefine(float start, float end, float loop)
        {
            startTime = start;
            endTime = end;
            loopTime = loop;
        }
    }

    /// <summary>
    /// BGM情報
    /// </summary>
    public class BgmInfo
    {
        public BGM bgm;
        public BgmDefine bgmDefine;
    }
}
