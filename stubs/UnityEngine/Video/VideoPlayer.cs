// Stand-in for the Unity engine's UnityEngine.Video (VideoPlayer, VideoClip): nothing is decoded or
// shown. A video counts as one frame long: Prepare completes on the next frame, Play logs what was asked
// and jumps to the end (frame == frameCount), and playing stops on the next frame.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public class VideoClip : Object
    {
        internal VideoClip() { }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;

        bool m_Playing;
        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public Camera targetCamera { get; set; }
        public bool isPlaying => m_Playing;
        public long frame { get; set; } = -1;
        public ulong frameCount => 1;

        string What => source == VideoSource.Url ? url : clip != null ? clip.name : "(no clip)";

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare()
        {
            Debug.Log("[Video] Prepare " + What);
            Engine.NextFrame(() => prepareCompleted?.Invoke(this));
        }

        public void Play()
        {
            Debug.Log("[Video] Play " + What + " (no frames: ends at once)");
            m_Playing = true;
            frame = (long)frameCount;
            Engine.NextFrame(() => m_Playing = false);
        }
    }
}
