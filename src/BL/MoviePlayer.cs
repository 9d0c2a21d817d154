/*
 * Plays one video on the main camera's near plane and then destroys itself. Each Set method points
 * the VideoPlayer on this GameObject at a source. It also sends audio track 0 to the sibling
 * AudioSource at the BGM volume and pauses BGM; close later restarts BGM and runs the stored
 * callback. Update keeps the player running and calls close at the last frame, while Stop ends it
 * early. SetPlayURL_Direct alone prepares before playing, with a loading indicator shown until
 * PrepareCompleted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using System;
using UnityEngine.UI;

namespace BL
{
    public class MoviePlayer : MonoBehaviour
    {
        VideoPlayer mPlayer;
        private AudioSource audioSource;
        /// <summary>
        /// Stored by the latest Set call and run by close after BGM restarts; null means nothing
        /// runs.
        /// </summary>
        private Action closeAction;

        [SerializeField]
        private List<VideoClip> listVideoClip = new List<VideoClip>();

        [SerializeField]
        Button mButtonSkip;

        public enum VIDEOTYPE
        {
            PROLOG,     //プロローグ
            OPENING,    //オープニング
        }
        /// <summary>
        /// The enum value is the list index, so listVideoClip needs PROLOG at 0 and OPENING at 1,
        /// and a shorter list throws. canSkip turns the skip Button component on or off;
        /// SetPlayVideoClip and SetPlayURL leave it as the prefab has it.
        /// </summary>
        public void SetPlayVideoType(VIDEOTYPE videoType, Action action = null,bool canSkip = true)
        {
            mButtonSkip.enabled = canSkip;
            closeAction = action;
            mPlayer = GetComponent<VideoPlayer>();
            mPlayer.source = VideoSource.VideoClip;
            mPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            mPlayer.targetCamera = IXVEBEXManager.instance.mainCamera;

            audioSource = GetComponent<AudioSource>();
            audioSource.volume = SoundManager.instance.volume.bgm;
            mPlayer.EnableAudioTrack(0, true);
            mPlayer.SetTargetAudioSource(0, audioSource);
            mPlayer.clip = listVideoClip[(int)videoType];
            mPlayer.Play();
            SoundManager.instance.pauseBgm();
        }

        public void SetPlayVideoClip(VideoClip videoclip, Action action = null)
        {
            closeAction = action;
            mPlayer = GetComponent<VideoPlayer>();
            mPlayer.source = VideoSource.VideoClip;
            mPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            mPlayer.targetCamera = IXVEBEXManager.instance.mainCamera;

            audioSource = GetComponent<AudioSource>();
            audioSource.volume = SoundManager.instance.volume.bgm;
            mPlayer.EnableAudioTrack(0, true);
            mPlayer.SetTargetAudioSource(0, audioSource);
            mPlayer.clip = videoclip;
            mPlayer.Play();
            SoundManager.instance.pauseBgm();
        }

        public void SetPlayURL(string url, Action action = null)
        {
            closeAction = action;
            mPlayer = GetComponent<VideoPlayer>();
            mPlayer.source = VideoSource.Url;
            mPlayer.url = url;
            mPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            mPlayer.targetCamera = IXVEBEXManager.instance.mainCamera;

            audioSource = GetComponent<AudioSource>();
            audioSource.volume = SoundManager.instance.volume.bgm;
            mPlayer.EnableAudioTrack(0, true);
            mPlayer.SetTargetAudioSource(0, audioSource);
            mPlayer.Play();
            SoundManager.instance.pauseBgm();
        }

        /// <summary>
        /// The address comes from APIManager flags: the first true one of the planner, client,
        /// develop and staging checks wins, otherwise the last address is used. For OPENING, isR18
        /// first picks between two clips.
        /// </summary>
        public void SetPlayURL_Direct(Action action = null,bool canSkip = true,VIDEOTYPE type = VIDEOTYPE.PROLOG)
        {
            mButtonSkip.enabled = canSkip;
            closeAction = action;
            mPlayer = GetComponent<VideoPlayer>();
            mPlayer.source = VideoSource.Url;
            if (type == VIDEOTYPE.PROLOG)
            {
                mPlayer.url = SingletonMonoBehaviour<APIManager>.instance.isPlannerURL ? "http://203.0.113.10/ixvebex/assetbundle/move/prolog_pv.mp4" :
                 SingletonMonoBehaviour<APIManager>.instance.isClientURL ? "http://203.0.113.10/ixvebex/assetbundle/move/prolog_pv.mp4" :
                 SingletonMonoBehaviour<APIManager>.instance.isDevelopURL ? "http://203.0.113.10/ixvebex/assetbundle/move/prolog_pv.mp4" :
                 SingletonMonoBehaviour<APIManager>.instance.isStagingURL ? "http://cdn.example/assetbundle/move/prolog_pv.mp4" :
                 "http://cdn.example/assetbundle/move/prolog_pv.mp4";
            }
            else
            {
                if (SingletonMonoBehaviour<APIManager>.instance.isR18)
                {
                    mPlayer.url = SingletonMonoBehaviour<APIManager>.instance.isPlannerURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_xrate.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance.isClientURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_xrate.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance.isDevelopURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_xrate.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance.isStagingURL ? "http://cdn.example/assetbundle/move/opening_xrate.mp4" :
                    "http://cdn.example/assetbundle/move/opening_xrate.mp4";
                }
                else
                {
                    mPlayer.url = SingletonMonoBehaviour<APIManager>.instance.isPlannerURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_normal.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance.isClientURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_normal.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance.isDevelopURL ? "http://203.0.113.10/ixvebex/assetbundle/move/opening_normal.mp4" :
                    SingletonMonoBehaviour<APIManager>.instance. isStagingURL ? "http://cdn.example/assetbundle/move/opening_normal.mp4" :
                    "http://cdn.example/assetbundle/move/opening_normal.mp4";
                }
            }
            mPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            mPlayer.targetCamera = IXVEBEXManager.instance.mainCamera;


            audioSource = GetComponent<AudioSource>();
            audioSource.volume = SoundManager.instance.volume.bgm;
            // The ratio is compared with 9/16 = 0.5625: at 1280x1024 it is 0.8, so the video fits
            // the width; at 2436x1125 it is about 0.46, so it fits the height.
            if ((float)Screen.height / Screen.width > 0.5625f)
            {
                mPlayer.aspectRatio = VideoAspectRatio.FitHorizontally;
            }
            else
            {
                mPlayer.aspectRatio = VideoAspectRatio.FitVertically;
            }

            mPlayer.EnableAudioTrack(0, true);
            mPlayer.SetTargetAudioSource(0, audioSource);

            ScreenManager.instance.loadingIndicator.StartView(Loading.IndicatorType.Center, false);
            // Playback starts in PrepareCompleted once the source is ready, not here.
            mPlayer.prepareCompleted += PrepareCompleted;
            mPlayer.Prepare();
            SoundManager.instance.pauseBgm();
        }

        /// <summary>
        /// mPlayer is null until a Set call, so nothing happens before one.
        /// </summary>
        void Update()
        {

            if (mPlayer == null)
            {
                return;
            }

            // Calls Play whenever the player isn't playing, so a pause from elsewhere is undone on
            // the next frame.
            if (mPlayer.isPlaying == false)
            {
                mPlayer.Play();
            }

            // Ends playback once the frame reaches the last frame. frameCount is 0 and frame is -1
            // until the clip is known, so those values are filtered out to avoid closing too
            // early.
            if (mPlayer.frameCount > 0 && mPlayer.frame >= 0 && (ulong)mPlayer.frame + 1 >= mPlayer.frameCount)
            {
                // Example: with 300 frames, frame 299 gives 300 >= 300 and playback closes.
                close();
            }
        }

        /// <summary>
        /// Ends playback early; does nothing before a Set call or while the player isn't playing.
        /// </summary>
        public void Stop()
        {
            if (mPlayer == null)
            {
                return;
            }

            if (mPlayer.isPlaying)
            {
                close();
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the BGM restart and the callback below
        /// still run.
        /// </summary>
        private void close()
        {
            Destroy(gameObject);

            SoundManager.instance.restartBgm();

            if (closeAction != null)
            {
                closeAction();
            }
        }

        /// <summary>
        /// Unsubscribes so it runs once, hides the loading indicator and starts playback from the
        /// first frame.
        /// </summary>
        void PrepareCompleted(VideoPlayer vp)
        {
            ScreenManager.instance.loadingIndicator.EndView();
            vp.prepareCompleted -= PrepareCompleted;
            Debug.Log("Play");
            vp.frame = 0;
            vp.Play();
        }
    }
}
