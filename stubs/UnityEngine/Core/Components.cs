// Stand-in for the Unity engine's built-in components (UnityEngine): Camera, AudioSource, Animator
// (+AnimatorStateInfo), legacy Animation, ParticleSystem, Renderer/MeshRenderer, and RectOffset.
// Nothing is drawn or heard: they hold their state and log what is asked. Audio plays for the clip's
// length (blank clips: 0 s, so only looping sources stay "playing"); an Animator state runs one unit of
// normalizedTime per second of game time times `speed`, counted while the object is active (it restarts
// from 0 when the object is activated again).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => m_Playing && gameObject != null && gameObject.activeInHierarchy && (loop || Time.unscaledTime - m_StartTime < (clip != null ? clip.length : 0f));
        public float time
        {
            get { if (!m_Playing || clip == null || clip.length <= 0) return 0f; var t = Time.unscaledTime - m_StartTime; return loop ? t % clip.length : Math.Min(t, clip.length); }
            set => m_StartTime = Time.unscaledTime - value;
        }
        public void Play() { Debug.Log("[Audio] Play " + (clip != null ? clip.name : "(no clip)") + (loop ? " (loop)" : "")); m_Playing = true; m_StartTime = Time.unscaledTime; }
        public void PlayDelayed(float delay) { Play(); m_StartTime += delay; }
        public void Stop() => m_Playing = false;
        public void Pause() => m_Playing = false;
    }

    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        public float normalizedTime => m_NormalizedTime;
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> s_All = new List<Animator>();
        float m_Normalized;
        bool m_WasLive;

        public Animator() { s_All.Add(this); }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        void CatchUpActivation()
        {
            bool live = m_GameObject != null && m_GameObject.IsLive;
            if (live && !m_WasLive) m_Normalized = 0f;
            m_WasLive = live;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            CatchUpActivation();
            return new AnimatorStateInfo { m_NormalizedTime = m_Normalized };
        }

        internal static void TickAll(float dt)
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (var a in s_All.ToArray())
            {
                a.CatchUpActivation();
                if (a.m_WasLive && a.m_Enabled) a.m_Normalized += dt * a.speed;
            }
        }
    }

    public class Animation : Behaviour { }

    public class ParticleSystem : Component
    {
        public void Emit(int count) { }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }
    public class MeshRenderer : Renderer { }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }
}
