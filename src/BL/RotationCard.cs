/*
 * Plays a character's voice lines, taking turns through them on each call. The first PlayVoice
 * registers the character's two voice paths with the asset bundle manager and waits for the voice
 * bundle download; later calls go straight to playback. The GameObject's name is the character id.
 * It chooses the pair of voice types in SetResource and the user's character record, whose voice
 * flag allows playback. voicecnt indexes mVoiceTypeList and cycles 0, 1, 0, so each tap plays the
 * other line of the pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace BL
{
    /// <summary>
    /// 回転カードスクロール
    /// </summary>
    public class RotationCard : MonoBehaviour
    {
        [SerializeField]
        private List<AudioClip> mVoiceList = new List<AudioClip>();
        /// <summary>
        /// Filled once by SetResource in play order; voicecnt indexes into it.
        /// </summary>
        private List<SoundManager.VOICETYPE> mVoiceTypeList = new List<SoundManager.VOICETYPE>();

        /// <summary>
        /// Marks that registration and download have been started, not that the download has
        /// finished.
        /// </summary>
        private bool isDownLoad = false;
        /// <summary>
        /// Index in mVoiceTypeList of the line to play next.
        /// </summary>
        private int voicecnt = 0;

        /// <summary>
        /// ボイスを再生
        /// </summary>
        public void PlayVoice()
        {
            // The coroutine runs on this component, so it ends if the card's GameObject is
            // destroyed or deactivated during the download.
            StartCoroutine(coPlayVoice());
        }

        IEnumerator coPlayVoice()
        {
            // The flag is raised before the download is awaited. A call that arrives during the
            // download therefore skips registration and download and goes straight on to playback.
            if (isDownLoad == false)
            {
                // Registration runs first, so the paths are added before the voice bundle download
                // below begins.
                SetResource();
                isDownLoad = true;
                // The first tap waits for the whole voice bundle download before anything plays.
                yield return StartCoroutine(AssetBundleManger.instance.DownLoadVoiceAssetBundle());
            }


            int characterId;
            // TryParse here only gates playback, because SetResource has already required a
            // numeric name through int.Parse on the first call.
            if (int.TryParse(gameObject.name, out characterId))
            {
                // Playback also needs the voice flag to be set on the user's record for this
                // character; otherwise the call does nothing and voicecnt does not move.
                if (Singleton<UserData>.instance.GetCharacterByCharacterId(characterId).voice)
                {
                    // Stops any voice already playing, so a new tap cuts off the previous line
                    // instead of overlapping it.
                    SoundManager.instance.stopVoice();
                    // The clip path is built the same way as in SetResource, "voice/" plus the
                    // voicelist entry for the type, so it names a path registered there.
                    SoundManager.instance.playVoiceByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundleVoice("voice/" + SoundManager.instance.voicelist[mVoiceTypeList[voicecnt]]), 0.0f, false);
                    // Advances only after a line has played, so the next allowed tap plays the
                    // other entry of the pair.
                    voicecnt = CheckCnt();
                }
            }
            yield return null;
        }

        /// <summary>
        /// Returns the next index and wraps to 0 after the last one. With the two entries
        /// SetResource adds, 0 gives 1 and 1 gives 0. The += also writes voicecnt, and the caller
        /// then assigns the same value again.
        /// </summary>
        private int CheckCnt()
        {
            if (voicecnt != mVoiceTypeList.Count - 1) return voicecnt += 1;
            return 0;
        }

        /// <summary>
        /// キャラクター番号によってロードするサウンドを設定する
        /// </summary>
        void SetResource()
        {
            // The name must be the numeric character id. TitleResourceLoad copies each card's
            // prefab name onto the instance.
            int characterId = int.Parse(gameObject.name);
            // The same prefix coPlayVoice uses when it fetches the clip, so the registered and
            // requested paths match.
            string voice_path = "voice/";
            // Each id from 1 to 21 registers its two voice paths and then adds the same two voice
            // types in that order.
            switch (characterId)
            {
                // Every case after this one follows the same pattern: two registrations, then two
                // list entries of the same pair.
                case 1:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_YUKARI]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_YUKARI2]);

                    // The order of the Add calls sets the play order: the first type of the pair
                    // is index 0 and plays on the first allowed tap.
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_YUKARI);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_YUKARI2);
                    break;
                case 2:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_UTUGI]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_UTUGI2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_UTUGI);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_UTUGI2);
                    break;
                case 3:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_RETSU]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_RETSU2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_RETSU);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_RETSU2);
                    break;
                case 4:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_WAKAMIYA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_WAKAMIYA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_WAKAMIYA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_WAKAMIYA2);
                    break;
                case 5:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_ONIZUKA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_ONIZUKA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_ONIZUKA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_ONIZUKA2);
                    break;
                case 6:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HOSHIKAWA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HOSHIKAWA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HOSHIKAWA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HOSHIKAWA2);
                    break;
                case 7:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KARISASU]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KARISASU2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KARISASU);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KARISASU2);
                    break;
                case 8:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KUROSAKI]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KUROSAKI2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KUROSAKI);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KUROSAKI2);
                    break;
                case 9:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HINAGA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HINAGA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HINAGA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HINAGA2);
                    break;
                case 10:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KATURAGI]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KATURAGI2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KATURAGI);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KATURAGI2);
                    break;
                case 11:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_MIO]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_MIO2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_MIO);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_MIO2);
                    break;
                case 12:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KIYOOKA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KIYOOKA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KIYOOKA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KIYOOKA2);
                    break;
                case 13:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_OUI]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_OUI2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_OUI);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_OUI2);
                    break;
                case 14:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TOUKA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TOUKA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TOUKA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TOUKA2);
                    break;
                case 15:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HAKUTO]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HAKUTO2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HAKUTO);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HAKUTO2);
                    break;
                case 16:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HIRATA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_HIRATA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HIRATA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_HIRATA2);
                    break;
                case 17:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TAIGA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TAIGA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TAIGA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TAIGA2);
                    break;
                case 18:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KAZAMA]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KAZAMA2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KAZAMA);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KAZAMA2);
                    break;
                case 19:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KURE]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_KURE2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KURE);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_KURE2);
                    break;
                case 20:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TOUDOU]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_TOUDOU2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TOUDOU);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_TOUDOU2);
                    break;
                case 21:
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_NEON]);
                    AssetBundleManger.instance.AddVoiceResource(voice_path + SoundManager.instance.voicelist[SoundManager.VOICETYPE.TITLE_LOADING_NEON2]);

                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_NEON);
                    mVoiceTypeList.Add(SoundManager.VOICETYPE.TITLE_LOADING_NEON2);
                    break;
                // Any other id registers nothing and leaves mVoiceTypeList empty; only a log line
                // is written.
                default:
                    // 例外
                    Debug.Log("■■■■■■■■■■■■■■■■■■■■■■■■■■■■ 存在しないキャラのボイスです ■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                    break;
            }
        }
    }
}
