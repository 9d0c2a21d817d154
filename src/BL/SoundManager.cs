/*
 * Plays game audio through AudioSources it adds to its own GameObject: one looping source for BGM
 * and two pools of 16 sources for sound effects and voices, where each play call takes the first
 * idle source and does nothing when all are busy. Volumes live in a SoundVolume object that Update
 * copies onto every source each frame, that is loaded from and saved to PlayerPrefs, and that
 * VolumeSync pushes to Utage's sound manager. Update also performs the BGM loop-point jump and the
 * linear fade-out. Voice clips are found by path: a table maps VOICETYPE to a file-name part,
 * IDConversion supplies a two-digit character prefix, and UserData's per-character voice flag
 * decides whether a voice plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utage;
using BL;

namespace BL
{
	public class SoundManager : MonoBehaviour
	{

        /// <summary>
        /// Asset bundle paths of bundled sound effects, resolved through GetSeName; an AB_SE absent
        /// from this table yields "- no name -", which is then passed on as the path.
        /// </summary>
        Dictionary<AB_SE, string> SeAssetBundleName = new Dictionary<AB_SE, string>()
        {
            {AB_SE.ATK_01, "battle_se/se_attack_01_b"},
            {AB_SE.ATK_02, "battle_se/se_attack_02_b"},
            {AB_SE.ATK_03, "battle_se/se_attack_03_b"},
            {AB_SE.ATK_04, "battle_se/se_attack_04_b"},
            {AB_SE.ATK_05, "battle_se/se_attack_05_b"},
            {AB_SE.ATK_06, "battle_se/se_attack_06_b"},
            {AB_SE.DMG_01, "battle_se/se_damage_01_b"},
            {AB_SE.DMG_02, "battle_se/se_damage_02_b"},
            {AB_SE.DMG_03, "battle_se/se_damage_03_b"},
            {AB_SE.SKILL_01, "battle_se/se_skill_01_b"},
            {AB_SE.SKILL_02, "battle_se/se_skill_02_b"},
            {AB_SE.SKILL_03, "battle_se/se_skill_03_b"},
            {AB_SE.SKILL_04, "battle_se/se_skill_04_b"},
            {AB_SE.SKILL_05, "battle_se/se_skill_05_b"},
            {AB_SE.SKILL_06, "battle_se/se_skill_06_b"},
            {AB_SE.SKILL_07, "battle_se/se_skill_07_b"},
            {AB_SE.STATUS_01, "battle_se/se_status_01"},
            {AB_SE.MUTATION_ON, "battle_se/se_mutation_on"},
            {AB_SE.MUTATION_OFF, "battle_se/se_mutation_off"},
            {AB_SE.SKILL_CUTIN, "battle_se/se_skill_cutin"},
            {AB_SE.BOSS_ENCOUNTER, "battle_se/se_boss_encounter"},
            {AB_SE.ENEMY_DEAD, "battle_se/se_enemy_dead"},
            {AB_SE.BOSS_DEAD, "battle_se/se_boss_dead"},
            {AB_SE.JIN_BONUS, "se/jin_bonus"},
            {AB_SE.JIN_GACHA, "se/jin_gacha"},
            {AB_SE.JIN_ITEM_MIX, "se/jin_item_mix"},
            {AB_SE.JIN_LEVELUP, "se/jin_levelup"},
            {AB_SE.JIN_LOSE, "se/jin_lose"},
            {AB_SE.JIN_WIN, "se/jin_win"},
            {AB_SE.CANCEL, "se/se_cancel"},
            {AB_SE.ENTER, "se/se_enter"},
            {AB_SE.NG, "se/se_ng"},
            {AB_SE.PAGE, "se/se_page"},
            {AB_SE.POINT_UP, "se/se_point_up"},
            {AB_SE.WINDOW_OPEN, "se/se_window_open"},
            {AB_SE.GACHA_01, "se/se_gacha_01"},
            {AB_SE.GACHA_02, "se/se_gacha_02"},
            {AB_SE.GACHA_03, "se/se_gacha_03"},
            {AB_SE.GACHA_04, "se/se_gacha_04"},
            {AB_SE.GACHA_05, "se/se_gacha_05"},
            {AB_SE.GACHA_06, "se/se_gacha_06"},
            {AB_SE.GACHA_07, "se/se_gacha_07"},
            {AB_SE.GACHA_08, "se/se_gacha_08"},
            {AB_SE.GACHA_09, "se/se_gacha_09"},
            {AB_SE.GACHA_10, "se/se_gacha_10"},
            {AB_SE.GACHA_11, "se/se_gacha_11"},
            {AB_SE.GACHA_12, "se/se_gacha_12"},
            {AB_SE.GACHA_1, "se/jin_gacha_1"},
            {AB_SE.GACHA_2, "se/jin_gacha_2"},
            {AB_SE.GACHA_a, "se/jin_gacha_a"},
            {AB_SE.GACHA_b1, "se/jin_gacha_b1"},
            {AB_SE.GACHA_b2, "se/jin_gacha_b2"},
            {AB_SE.GACHA_b3, "se/jin_gacha_b3"},
           
        };

        public string GetSeName(AB_SE se)
        {
            if (SeAssetBundleName.ContainsKey(se) == true)
            {
                return SeAssetBundleName[se];
            }
            return "- no name -";
        }



		/// <summary>
		/// ここから下は音声キャラクター識別に使われているそうです。
		/// </summary>
		public enum PARTNERID
		{
			/// <summary>
			/// Two id forms per character: short ids 1 to 21 in declaration order and long ids from
			/// 13000001; IDConversion and isVoiceOn translate between them, e.g. OUI is short id 13
			/// and long id 13101012.
			/// </summary>
			_YUKARI=1,
			_UTUGI,
			_RETSU,
			_WAKAMIYA,
			_ONIZUKA,
			_HOSHIKAWA,
			_KARIYASU,
			_KUROSAKI,
			_HINAGA,
			_KATURAGI,
			_MIO,
			_KIYOOKA,
			_OUI,
			_TOUKA,
			_HAKUTO,
			_HIRATA,
			_TAIGA,
			_KAZAMA,
			_KURE,
			_TOUDOU,
			_NEON,
			YUKARI	=	13000001,
			UTUGI	=	13101001,
			RETSU	=	13101002,
			WAKAMIYA=	13101003,
			ONIZUKA	=	13101004,
			HOSHIKAWA	=	13101005,
			KARIYASU=	13101006,
			KUROSAKI	=	13101007,
			HINAGA	=	13101008,
			KATURAGI=	13101009,
			MIO		=	13101010,
			KIYOOKA=	13101011,
			OUI		=	13101012,
			TOUKA	=	13101013,
			HAKUTO	=	13101014,
			HIRATA	=	13101015,
			TAIGA	=	13101016,
			KAZAMA	=	13101017,
			KURE	=	13101018,
			TOUDOU	=	13101019,
			NEON	=	13101020,
		}
        /// <summary>
        /// TITLE_LOADING and SHOP entries map to complete file names in voicelist; the others map
        /// to parts starting with an underscore that CreatePass prefixes with a character's
        /// two-digit code.
        /// </summary>
        public enum VOICETYPE
        {

            /// <summary>
            /// TitleとLoadingに使われるキャラの音声
            /// </summary>
            TITLE_LOADING_YUKARI,
            TITLE_LOADING_YUKARI2,
            TITLE_LOADING_UTUGI,
            TITLE_LOADING_UTUGI2,
            TITLE_LOADING_RETSU,
            TITLE_LOADING_RETSU2,
            TITLE_LOADING_WAKAMIYA,
            TITLE_LOADING_WAKAMIYA2,
            TITLE_LOADING_ONIZUKA,
            TITLE_LOADING_ONIZUKA2,
            TITLE_LOADING_HOSHIKAWA,
            TITLE_LOADING_HOSHIKAWA2,
            TITLE_LOADING_KARISASU,
            TITLE_LOADING_KARISASU2,
            TITLE_LOADING_KUROSAKI,
            TITLE_LOADING_KUROSAKI2,
            TITLE_LOADING_HINAGA,
            TITLE_LOADING_HINAGA2,
            TITLE_LOADING_KATURAGI,
            TITLE_LOADING_KATURAGI2,
            TITLE_LOADING_MIO,
            TITLE_LOADING_MIO2,
            TITLE_LOADING_KIYOOKA,
            TITLE_LOADING_KIYOOKA2,
            TITLE_LOADING_OUI,
            TITLE_LOADING_OUI2,
            TITLE_LOADING_TOUKA,
            TITLE_LOADING_TOUKA2,
            TITLE_LOADING_HAKUTO,
            TITLE_LOADING_HAKUTO2,
            TITLE_LOADING_HIRATA,
            TITLE_LOADING_HIRATA2,
            TITLE_LOADING_TAIGA,
            TITLE_LOADING_TAIGA2,
            TITLE_LOADING_KAZAMA,
            TITLE_LOADING_KAZAMA2,
            TITLE_LOADING_KURE,
            TITLE_LOADING_KURE2,
            TITLE_LOADING_TOUDOU,
            TITLE_LOADING_TOUDOU2,
            TITLE_LOADING_NEON,
            TITLE_LOADING_NEON2,

            //ここまでがタイトル

            /// <summary>
            /// ホーム画面(拠点)で流れる時間帯ごとのあいさつ。
            /// </summary>
            HOME_VOICE_A,
            HOME_VOICE_A2,
            HOME_VOICE_B,
            HOME_VOICE_B2,
            HOME_VOICE_C,
            HOME_VOICE_C2,
            HOME_VOICE_D,
            HOME_VOICE_D2,
            HOME_VOICE_E,
            HOME_VOICE_E2,



            //** _04 拠点 会話ボイス
            TALK,
            //** _06 各種ウィンドウ
            SELF_INTRODUCTION,
            REINFORCEMENT,
            LIMITBREAK,
            LVUP,
            EVOLUTION,
            EDIT,
            EXPEDITION_DEPARTURE,
            EXPEDITION_SUCCESS,
            EXPEDITION_GREATE_SUCCESS,
            EXPEDITION_RETURN,
            MUTATION,

            //** _07 画面遷移
            BATTLE,
            SCENARIO,
            SHOP,
            REINFORCEMENT2,
            MEMBER,
            MENU,

            //** _08 戦闘
            BATTLE_ATTACK1,
            BATTLE_ATTACK2,
            BATTLE_CRITICAL,
            BATTLE_DAMAGE1,
            BATTLE_DAMAGE2,
            BATTLE_SKILL1,
            BATTLE_SKILL2,
            BATTLE_MUTATION_SKILL,
            BATTLE_START,
            BATTLE_WIN,
            BATTLE_LOSE,
            BATTLE_OUT,
            BATTLE_IN,
            BATTLE_DAMAGE_CUT,
            BATTLE_MUTATION_CUT,
            BATTLE_PROTECT,
            BATTLE_RESULT,

            //** _09 未使用

            //** _10 クリスタルショップ
            SHOP_RUBY,
            SHOP_EXCHANGE,
            SHOP_ITEM,
            SHOP_REPORT
  

        };

        //音声IDからボイスファイルへの変換テーブル
        public Dictionary<VOICETYPE, string> voicelist = new Dictionary<VOICETYPE, string>()
        {
            {VOICETYPE.TITLE_LOADING_YUKARI,"00_01_0030"},
            {VOICETYPE.TITLE_LOADING_YUKARI2,"00_08_0010"},
            {VOICETYPE.TITLE_LOADING_UTUGI,"01_01_0018"},
            {VOICETYPE.TITLE_LOADING_UTUGI2,"01_06_0011"},
            {VOICETYPE.TITLE_LOADING_RETSU,"02_08_0009"},
            {VOICETYPE.TITLE_LOADING_RETSU2,"02_08_0010"},
            {VOICETYPE.TITLE_LOADING_WAKAMIYA,"03_01_0022"},
            {VOICETYPE.TITLE_LOADING_WAKAMIYA2,"03_07_0001"},
            {VOICETYPE.TITLE_LOADING_ONIZUKA,"04_01_0004"},
            {VOICETYPE.TITLE_LOADING_ONIZUKA2,"04_08_0009"},
            {VOICETYPE.TITLE_LOADING_HOSHIKAWA,"05_01_0007"},
            {VOICETYPE.TITLE_LOADING_HOSHIKAWA2,"05_08_0017"},
            {VOICETYPE.TITLE_LOADING_KARISASU,"11_04_0008"},
            {VOICETYPE.TITLE_LOADING_KARISASU2,"11_06_0004"},
            {VOICETYPE.TITLE_LOADING_KUROSAKI,"14_07_0005"},
            {VOICETYPE.TITLE_LOADING_KUROSAKI2,"14_06_0007"},
            {VOICETYPE.TITLE_LOADING_HINAGA,"12_01_0005"},
            {VOICETYPE.TITLE_LOADING_HINAGA2,"12_08_0008"},
            {VOICETYPE.TITLE_LOADING_KATURAGI,"17_04_0004"},
            {VOICETYPE.TITLE_LOADING_KATURAGI2,"17_06_0006"},
            {VOICETYPE.TITLE_LOADING_MIO,"18_01_0006"},
            {VOICETYPE.TITLE_LOADING_MIO2,"18_08_0014"},
            {VOICETYPE.TITLE_LOADING_KIYOOKA,"08_04_0005"},
            {VOICETYPE.TITLE_LOADING_KIYOOKA2,"08_08_0006"},
            {VOICETYPE.TITLE_LOADING_OUI,"06_02_0003"},
            {VOICETYPE.TITLE_LOADING_OUI2,"06_08_0007"},
            {VOICETYPE.TITLE_LOADING_TOUKA,"07_01_0009"},
            {VOICETYPE.TITLE_LOADING_TOUKA2,"07_08_0007"},
            {VOICETYPE.TITLE_LOADING_HAKUTO,"09_04_0003"},
            {VOICETYPE.TITLE_LOADING_HAKUTO2,"09_08_0015"},
            {VOICETYPE.TITLE_LOADING_HIRATA,"10_04_0004"},
            {VOICETYPE.TITLE_LOADING_HIRATA2,"10_08_0013"},
            {VOICETYPE.TITLE_LOADING_TAIGA,"13_04_0002"},
            {VOICETYPE.TITLE_LOADING_TAIGA2,"13_06_0004"},
            {VOICETYPE.TITLE_LOADING_KAZAMA,"15_06_0006"},
            {VOICETYPE.TITLE_LOADING_KAZAMA2,"15_04_0003"},
            {VOICETYPE.TITLE_LOADING_KURE,"16_04_0004"},
            {VOICETYPE.TITLE_LOADING_KURE2,"16_06_0006"},
            {VOICETYPE.TITLE_LOADING_TOUDOU,"19_04_0008"},
            {VOICETYPE.TITLE_LOADING_TOUDOU2,"19_08_0009"},
            {VOICETYPE.TITLE_LOADING_NEON,"20_04_0008"},
            {VOICETYPE.TITLE_LOADING_NEON2,"20_06_0004"},

            {VOICETYPE.HOME_VOICE_A,"_04_0001"},
            {VOICETYPE.HOME_VOICE_A2,"_04_0002"},
            {VOICETYPE.HOME_VOICE_B,"_04_0003"},
            {VOICETYPE.HOME_VOICE_B2,"_04_0004"},
            {VOICETYPE.HOME_VOICE_C,"_04_0005"},
            {VOICETYPE.HOME_VOICE_C2,"_04_0006"},
            {VOICETYPE.HOME_VOICE_D,"_04_0007"},
            {VOICETYPE.HOME_VOICE_D2,"_04_0008"},
            {VOICETYPE.HOME_VOICE_E,"_04_0009"},
            {VOICETYPE.HOME_VOICE_E2,"_04_0010"},
            //** _04 拠点 会話ボイス
            {VOICETYPE.TALK,"_04_10"},
            //** _06 各種ウィンドウ
            {VOICETYPE.SELF_INTRODUCTION,"_06_0001"},
            {VOICETYPE.REINFORCEMENT,"_06_0002"},
            {VOICETYPE.LIMITBREAK,"_06_0003"},
            {VOICETYPE.LVUP,"_06_0004"},
            {VOICETYPE.EVOLUTION,"_06_0005"},
            {VOICETYPE.EDIT,"_06_0006"},
            {VOICETYPE.EXPEDITION_DEPARTURE,"_06_0007"},
            {VOICETYPE.EXPEDITION_SUCCESS,"_06_0008"},
            {VOICETYPE.EXPEDITION_GREATE_SUCCESS,"_06_0009"},
            {VOICETYPE.EXPEDITION_RETURN,"_06_0010"},
            {VOICETYPE.MUTATION,"_06_0011"},
            //** _07 画面遷移               
            {VOICETYPE.BATTLE,"_07_0001"},
            {VOICETYPE.SCENARIO,"_07_0002"},
            {VOICETYPE.SHOP,"_07_0003"},
            {VOICETYPE.REINFORCEMENT2,"_07_0004"},//強化(再利用)
            {VOICETYPE.MEMBER,"_07_0005"},
            {VOICETYPE.MENU,"_07_0006"},
            //** _08 戦闘
            {VOICETYPE.BATTLE_ATTACK1,"_08_0001"},
            {VOICETYPE.BATTLE_ATTACK2,"_08_0002"},
            {VOICETYPE.BATTLE_CRITICAL,"_08_0003"},
            {VOICETYPE.BATTLE_DAMAGE1,"_08_0004"},
            {VOICETYPE.BATTLE_DAMAGE2,"_08_0005"},
            {VOICETYPE.BATTLE_SKILL1,"_08_0006"},
            {VOICETYPE.BATTLE_SKILL2,"_08_0007"},
            {VOICETYPE.BATTLE_MUTATION_SKILL,"_08_0008"},
            {VOICETYPE.BATTLE_START,"_08_0009"},
            {VOICETYPE.BATTLE_WIN,"_08_0010"},
            {VOICETYPE.BATTLE_LOSE,"_08_0011"},
            {VOICETYPE.BATTLE_OUT,"_08_0012"},
            {VOICETYPE.BATTLE_IN,"_08_0013"},
            {VOICETYPE.BATTLE_DAMAGE_CUT,"_08_0014"},
            {VOICETYPE.BATTLE_MUTATION_CUT,"_08_0015"},
            {VOICETYPE.BATTLE_PROTECT,"_08_0016"},
            {VOICETYPE.BATTLE_RESULT,"_08_0017"},
            //** _09 未使用
            //** _10 クリスタルショップ
            {VOICETYPE.SHOP_RUBY,"21_07_0001"},
            {VOICETYPE.SHOP_EXCHANGE,"21_08_0001"},
            {VOICETYPE.SHOP_ITEM,"21_09_0001"},
            {VOICETYPE.SHOP_REPORT,"21_11_0001"},

        };



        /// <summary>
        /// PlayerPrefs keys for the three saved volumes; the load methods fall back to 0.5 when a
        /// key has never been saved.
        /// </summary>
        const string PERFS_SOUND_BGM = "prefs_sound_bgm";
        const string PREFS_SOUND_SE = "prefs_sound_se";
        const string PREFS_SOUND_VOICE = "prefs_sound_voice";
        const float DEFAULT_VOLUME_BGM = 0.5f;
        const float DEFAULT_VOLUME_SE = 0.5f;
        const float DEFALUT_VOLUME_VOICE = 0.5f;

        protected static SoundManager _instance;

		/// <summary>
		/// Found with FindObjectOfType on first access and cached; when no SoundManager exists an
		/// error is logged and null is returned, and every static wrapper below goes through this
		/// property.
		/// </summary>
		public static SoundManager instance
		{
			get
			{
				if( _instance == null )
				{
					_instance = (SoundManager)FindObjectOfType( typeof( SoundManager ) );

					if( _instance == null )
					{
						Debug.LogError( "SoundManager Instance Error" );
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Shared volume state: Update copies bgm, se and voice onto the sources every frame, so
		/// changing these fields is how the volume changes, and bgmBase is the level the fade-out
		/// scales down from.
		/// </summary>
		public SoundVolume volume = new SoundVolume();

		protected void Awake()
		{
			// Objects tagged SoundManager are counted; when more than one exists this GameObject
			// is destroyed, otherwise it is kept across scene loads.
			GameObject[] objs = GameObject.FindGameObjectsWithTag( "SoundManager" );
			if (objs.Length>1 ) {
				Destroy( this.gameObject );
			}
			else
			{
				DontDestroyOnLoad( this.gameObject );
			}

			// The BGM source loops by default; playBgm and playBgmByAudioClip set loop again on
			// each call.
			bgmSource = this.gameObject.AddComponent<AudioSource>();
			bgmSource.loop = true;



            for (int i = 0; i < seSources.Length; i++)
            {
                seSources[i] = this.gameObject.AddComponent<AudioSource>();
            }

            for (int i = 0; i < voiceSources.Length; i++)
            {
                voiceSources[i] = this.gameObject.AddComponent<AudioSource>();
            }
            // Saved volumes, or 0.5 each when never saved, are loaded here before the first Update
            // copies them onto the sources.
            volume.bgm = instance.loadBGM();
			volume.se = instance.loadSE();
			volume.voice = instance.loadVoice();
			// 読み込んだ音量をシナリオ(Utage)にも渡す
			VolumeSync();


        }

        /// <summary>
        /// Copies the current volumes to Utage's sound manager; later changes reach Utage only when
        /// this runs again.
        /// </summary>
        public void VolumeSync()
        {

            Utage.SoundManager.GetInstance().BgmVolume = volume.bgm;
            Utage.SoundManager.GetInstance().SeVolume = volume.se;
            Utage.SoundManager.GetInstance().VoiceVolume = volume.voice;

        }


        protected void Update()
		{
			// Volumes are applied before the fade step, so a fade change made in this frame
			// reaches the BGM source on the next frame.
			bgmSource.volume = volume.bgm;
			foreach( AudioSource se in seSources )
				se.volume = volume.se;
			foreach( AudioSource voice in voiceSources )
				voice.volume = volume.voice;


			if( bgmSource != null && bgmSource.isPlaying )
			{
				// Loop-point jump, active only with a positive endTime: start 0, end 90 and loop
				// 12 play to 90 s and then seek back to 12 s each time.
				if( bgmDefine != null && bgmDefine.endTime > 0.0f && bgmSource.time >= bgmDefine.endTime )
				{
					bgmSource.time = bgmDefine.loopTime;
				}

				// Linear fade from bgmBase over fadeOutTime seconds: over 2 s the volume is half
				// of bgmBase after 1 s. At zero the clip is stopped and cleared and the volume
				// goes back to bgmBase for the next track. The fade advances only while the source
				// is playing, so pausing holds it.
				if( fadeOutFlag == true )
				{
					fadeBaseTime += Time.deltaTime;
					volume.bgm = volume.bgmBase * (1.0f - fadeBaseTime / fadeOutTime);
					if( volume.bgm <= 0.0f )
					{
						bgmSource.Stop();
						bgmSource.clip = null;
						fadeOutFlag = false;
						volume.bgm = volume.bgmBase;

					}
				}
			}
		}
        /// <summary>
        /// Fade state of elapsed seconds, duration and a running flag; stopFadeOutBgm arms it,
        /// while Update, playBgm and playBgmByAudioClip disarm it.
        /// </summary>
        private float fadeBaseTime;     
		private float fadeOutTime;
		private bool fadeOutFlag;
        /// <summary>
        /// Clips indexed by the integer value of BGM, SE and VOICE ids respectively.
        /// </summary>
        public AudioClip[] bgmClip;
		public AudioClip[] seClip;
        public AudioClip[] voiceClip;

        public AudioSource dummyClip;

        private AudioSource bgmSource;
		/// <summary>
		/// Fixed pools of 16 sources each, so at most 16 SEs and 16 voices can sound at once.
		/// </summary>
		private AudioSource[] seSources = new AudioSource[16];
        private AudioSource[] voiceSources = new AudioSource[16];

        /// <summary>
        /// Loop timing of the current BGM, or null for plain playback from the start.
        /// </summary>
        private BgmDefine bgmDefine;

		/// <summary>
		/// Out-of-range ids are ignored, and asking for the clip already assigned does nothing, so
		/// a repeated request does not apply its define or loop. Otherwise any running fade is
		/// cancelled with the volume restored, and the clip starts at define.startTime or at 0.
		/// </summary>
		public void playBgm( BGM bgmId, BgmDefine define = null, bool loop = true )
		{
			if( (int)bgmId < 0 || bgmClip.Length <= (int)bgmId  )
			{
				return;
			}

			if( bgmSource.clip == bgmClip[(int)bgmId] )
			{
				return;
			}

			if( fadeOutFlag == true )
			{
				fadeOutFlag = false;
				volume.bgm = volume.bgmBase;
			}
			bgmDefine = define;
			bgmSource.Stop();
			bgmSource.clip = bgmClip[(int)bgmId];
			bgmSource.time = (bgmDefine == null) ? 0.0f : bgmDefine.startTime;
			bgmSource.Play();
			bgmSource.loop = loop;
		}

		/// <summary>
		/// Same flow as playBgm for a clip passed in directly, without the index range check; the
		/// clip already assigned is again a no-op.
		/// </summary>
		public void playBgmByAudioClip( AudioClip audioClip, BgmDefine define = null, bool loop = true )
		{

			if (bgmSource.clip == audioClip)
			{
				return;
			}

			if (fadeOutFlag == true)
			{
				fadeOutFlag = false;
				volume.bgm = volume.bgmBase;
			}

			bgmDefine = define;
			bgmSource.Stop();
			bgmSource.clip = audioClip;
			bgmSource.time = (bgmDefine == null) ? 0.0f : bgmDefine.startTime;
			bgmSource.Play();
			bgmSource.loop = loop;
		}

		/// <summary>
		/// Clearing the clip lets a later playBgm of the same track start again instead of being
		/// skipped as already assigned.
		/// </summary>
		public void stopBgm()
		{
			bgmSource.Stop();
			bgmSource.clip = null;
		}

		/// <summary>
		/// A call during a running fade is ignored, so the first duration stands.
		/// </summary>
		public void stopFadeOutBgm( float sec )
		{
			if( fadeOutFlag == false )
			{
				fadeBaseTime = 0.0f;
				fadeOutTime = sec;
				fadeOutFlag = true;

			}
		}

		public void pauseBgm()
		{
			bgmSource.Pause();
		}

		public void restartBgm()
		{
			// Does nothing after stopBgm or a completed fade, as both clear the clip.
			if( bgmSource.clip != null )
			{
				bgmSource.Play();
			}
		}

        /// <summary>
        /// Out-of-range ids are ignored; the clip goes to the first idle source in the pool, and
        /// nothing plays when all 16 are busy.
        /// </summary>
        public void playSe( SE seId, float _delay = 0f, bool loop = false )
		{
			if( (int)seId < 0 || seClip.Length <= (int)seId  )
			{
				return;
			}

            foreach (AudioSource se in seSources) {
                if (!se.isPlaying) {
                    se.clip = seClip[(int)seId];
                    se.PlayDelayed(_delay);
                    se.loop = loop;
                    return;
                }
            }
		}

		/// <summary>
		/// The _delay and loop arguments are not passed on: the SE plays at once without looping,
		/// and after playTime plus 0.1 s every source holding that clip is stopped, e.g. playTime
		/// 1.5 stops it at 1.6 s.
		/// </summary>
		private void playSeByTime( SE seID, float _delay, bool loop , float playTime)
		{
			StartCoroutine( _playSeByTime( seID, _delay, loop, playTime ) );
		}

		private IEnumerator _playSeByTime( SE seID, float _delay, bool loop, float playTime) {
			playSe( seID, 0, false );
			yield return new WaitForSeconds( playTime + 0.1f );
			StopSEByID( seID );
		}

		/// <summary>
		/// Pool playback for a clip passed in directly, with no range check.
		/// </summary>
		public void playSeByAudioClip( AudioClip audioClip, float _delay = 0f, bool loop = false )
		{
			foreach( AudioSource se in seSources )
			{
				if( se.isPlaying == false )
				{
					se.clip = audioClip;
					se.PlayDelayed( _delay );
					se.loop = loop;
					return;
				}
			}
		}
		/// <summary>
		/// The bundle path is looked up only after an idle source is found, so a full pool skips
		/// the lookup entirely.
		/// </summary>
		public void playSeByAssetBundlep( AB_SE ab_se, float _delay = 0f, bool loop = false )
		{
			foreach( AudioSource se in seSources )
			{
				if( se.isPlaying == false )
				{
                    string name = GetSeName(ab_se);


                    se.clip = SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle(name);
                    se.PlayDelayed( _delay );
					se.loop = loop;
					return;
				}
			}
		}



		/// <summary>
		/// Stops and clears every SE source whatever it holds.
		/// </summary>
		public void stopSe()
		{
			foreach( AudioSource se in seSources )
			{
				se.Stop();
				se.clip = null;
			}
		}

		public void stopSe( SE seId )
		{
			foreach( AudioSource se in seSources )
			{
				if( se.clip != seClip[(int)seId] )
				{
					se.Stop();
					se.clip = null;
				}
			}
		}

		public void stopSe( AB_SE ab_se )
		{
			foreach( AudioSource se in seSources )
			{
                if (se.clip != SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle(GetSeName(ab_se)))
				{
					se.Stop();
					se.clip = null;
				}
			}
		}

		/// <summary>
		/// Stops only the sources holding this SE's clip; reached through StopSEBySeID and the
		/// timed playback.
		/// </summary>
		private void StopSEByID( SE seID )
		{
			foreach( AudioSource se in seSources )
			{
				if( se.clip == seClip[(int)seID] )
				{
					se.Stop();
					se.clip = null;
				}
			}
		}

		/// <summary>
		/// SE再生中判定(どれかひとつでも再生していたら真)
		/// </summary>
		public bool isPlaySe()
		{
			foreach( AudioSource se in seSources )
			{
				if( se.isPlaying )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 特定のSE再生中判定
		/// </summary>
		public bool isPlaySe( SE seId )
		{
			// Needs both the clip match and active playback, because a source that finished on its
			// own still holds its clip.
			foreach( AudioSource se in seSources )
			{
				if( se.clip == seClip[(int)seId] && se.isPlaying )
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Replaces the volumes with the values kept in UserData and calls backup on them; unlike
		/// the Save methods nothing is written to PlayerPrefs.
		/// </summary>
		public void setVolume ()
		{
			volume.bgm = Singleton<UserData>.instance.bgmVolume;
			volume.se = Singleton<UserData>.instance.seVolume;
			volume.voice = Singleton<UserData>.instance.voiceVolume;
			volume.backup ();
		}


        /// <summary>
        /// Static entry points that forward to the cached instance.
        /// </summary>
        public static void PlaySE(SE seId, float _delay = 0f, bool loop = false)
		{
			instance.playSe( seId, _delay, loop );
		}

		public static void PlaySeByTime( SE seID, float _delay = 0f, bool loop = false,float playTime = 0)
		{
			instance.playSeByTime( seID, _delay, loop, playTime );
		}

		public static void StopSE()
		{
			instance.stopSe();
		}

		public static void StopSE( SE seID )
		{
			instance.stopSe( seID );
		}

		public static void StopSEBySeID( SE seID )
		{
			instance.StopSEByID( seID );
		}

        /// <summary>
        /// Plays the cancel, enter or window-open SE by default; seId can select another effect.
        /// </summary>
        public static void CancelSE( GameObject go = null, SE seId = SE.CANCEL, float _delay = 0f, bool loop = false)
        {
            PlaySE ( seId, _delay, loop );

        }

        public static void EnterSE( GameObject go = null, SE seId = SE.ENTER, float _delay = 0f, bool loop = false)
        {
            PlaySE ( seId, _delay, loop );
        }

        public static void OpenSE( GameObject go = null, SE seId = SE.WINDOW_OPEN, float _delay = 0f, bool loop = false)
        {
            PlaySE ( seId, _delay, loop );
        }


        /// <summary>
        /// Mirrors playSe over the voice pool and voiceClip, with the same range check and
        /// first-idle-source rule.
        /// </summary>
        public void playVoice( VOICE voiceId, float _delay = 0f, bool loop = false )
        {
            if ((int)voiceId < 0 || voiceClip.Length <= (int)voiceId)
            {
                return;
            }

            foreach (AudioSource voice in voiceSources)
            {
                if (voice.isPlaying == false)
                {
                    voice.clip = voiceClip[(int)voiceId];
                    voice.PlayDelayed(_delay);
                    voice.loop = loop;
                    return;
                }
            }
        }

        public void playVoiceByAudioClip( AudioClip audioClip, float _delay = 0f, bool loop = false )
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.isPlaying == false)
                {
                    voice.clip = audioClip;
                    voice.PlayDelayed(_delay);
                    voice.loop = loop;
                    return;
                }
            }
        }
        /// <summary>
        /// Plays the clip at the given bundle path on the first idle voice source, without
        /// consulting the UserData voice setting.
        /// </summary>
        public void playVoiceByAssetBundlep( string ab_voice, float _delay = 0f, bool loop = false )
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.isPlaying == false)
                {
                    voice.clip = SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle(ab_voice);
                    voice.PlayDelayed(_delay);
                    voice.loop = loop;
                    return;
                }
            }
        }

        /// <summary>
        /// Voice counterpart of playSeByTime, with the same fixed 0.1 s margin after playTime.
        /// </summary>
        private void playVoiceByTime( VOICE voiceID, float _delay, bool loop , float playTime)
        {
            StartCoroutine( _playVoiceByTime( voiceID, _delay, loop, playTime ) );
        }

        private IEnumerator _playVoiceByTime( VOICE voiceID, float _delay, bool loop, float playTime) {
            playVoice( voiceID, 0, false );
            yield return new WaitForSeconds( playTime + 0.1f );
            StopVoiceByID( voiceID );
        }

        public void stopVoice()
        {
            foreach (AudioSource voice in voiceSources)
            {
                voice.Stop();
                voice.clip = null;
            }
        }

        public void stopVoice( VOICE voiceId )
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.clip != voiceClip[(int)voiceId])
                {
                    voice.Stop();
                    voice.clip = null;
                }
            }
        }

        private void StopVoiceByID( VOICE voiceID )
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.clip == voiceClip[(int)voiceID])
                {
                    voice.Stop();
                    voice.clip = null;
                }
            }
        }

        /// <summary>
        /// Voice再生中判定(どれかひとつでも再生していたら真)
        /// </summary>
        public bool isPlayVoice()
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 特定のVoice再生中判定
        /// </summary>
        public bool isPlayVoice( VOICE voiceId )
        {
            foreach (AudioSource voice in voiceSources)
            {
                if (voice.clip == voiceClip[(int)voiceId] && voice.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public static void PlayVoice(VOICE voiceId, float _delay = 0f, bool loop = false )
		{
            instance.playVoice( voiceId, _delay, loop );
		}

		public static void PlayVoiceByTime( VOICE voiceId, float _delay = 0f, bool loop = false,float playTime = 0)
		{
			instance.playVoiceByTime( voiceId, _delay, loop, playTime );
		}


		public static void StopVoice()
		{
			instance.stopVoice();
		}

		public static void StopVoice( VOICE voiceID )
		{
			instance.stopVoice( voiceID );
		}

		public static void StopVoiceBySeID( VOICE voiceID )
		{
			instance.StopVoiceByID( voiceID );
		}
		#region 保存・ロード
		/// <summary>
		/// BGM の状態を保存.
		/// </summary>
		public void SaveBGM()
		{
			// Writes the current BGM volume, which is a partly faded value if a fade is running,
			// and flushes PlayerPrefs at once.
			PlayerPrefs.SetFloat( PERFS_SOUND_BGM, volume.bgm );
			PlayerPrefs.Save();
		}

		/// <summary>
		/// BGM を読み込む.
		/// </summary>
		public float loadBGM()
		{
			// Returns 0.5 when the key has never been saved.
			return PlayerPrefs.GetFloat( PERFS_SOUND_BGM, DEFAULT_VOLUME_BGM );
		}

		/// <summary>
		/// SE の状態を保存.
		/// </summary>
		public void SaveSE()
		{
			PlayerPrefs.SetFloat( PREFS_SOUND_SE, volume.se );
			PlayerPrefs.Save();
		}

		/// <summary>
		/// SE を読み込む.
		/// </summary>
		public float loadSE()
		{
			return PlayerPrefs.GetFloat( PREFS_SOUND_SE, DEFAULT_VOLUME_SE );
		}
		/// <summary>
		/// Voice の状態を保存.
		/// </summary>
		public void SaveVoice()
		{
			PlayerPrefs.SetFloat( PREFS_SOUND_VOICE, volume.voice );
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Voice を読み込む.
		/// </summary>
		public float loadVoice()
		{
			return PlayerPrefs.GetFloat( PREFS_SOUND_VOICE, DEFALUT_VOLUME_VOICE );
		}
		#endregion

        /// <summary>
        /// キャラクターIDの上位2桁を取得する
        /// </summary>
        public string IDConversion(int partnerid)
        {
            // Maps either the short or the long id of a character to the two-digit prefix of its
            // voice files: 13 and OUI's long id both give "06", short 7 gives "11". The prefix
            // order differs from the id order, and any other value gives "none".
            string conversion = string.Empty;

			switch(partnerid){
			case 	1:
			case (int)PARTNERID.YUKARI:
				conversion = "00";
				break;
			case 	2:
			case (int)PARTNERID.UTUGI:
				conversion = "01";
				break;
			case 	3:
			case (int)PARTNERID.RETSU:
				conversion = "02";
				break;
			case 4:
			case (int)PARTNERID.WAKAMIYA:
				conversion = "03";
				break;
			case 5:
			case (int)PARTNERID.ONIZUKA:
				conversion = "04";
				break;
			case 6:
			case (int)PARTNERID.HOSHIKAWA:
				conversion = "05";
				break;
			case 13:
			case (int)PARTNERID.OUI:
				conversion = "06";
				break;
			case 14:
			case (int)PARTNERID.TOUKA:
				conversion = "07";
				break;
			case 12:
			case (int)PARTNERID.KIYOOKA:
				conversion = "08";
				break;
			case 15:
			case (int)PARTNERID.HAKUTO:
				conversion = "09";
				break;
			case 16:
			case (int)PARTNERID.HIRATA:
				conversion = "10";
				break;
			case 7:
			case (int)PARTNERID.KARIYASU:
				conversion = "11";
				break;
			case 9:
			case (int)PARTNERID.HINAGA:
				conversion = "12";
				break;
			case 17:
			case (int)PARTNERID.TAIGA:
				conversion = "13";
				break;
			case 8:
			case (int)PARTNERID.KUROSAKI:
				conversion = "14";
				break;
			case 18:
			case (int)PARTNERID.KAZAMA:
				conversion = "15";
				break;
			case 19:
			case (int)PARTNERID.KURE:
				conversion = "16";
				break;
			case 10:
			case (int)PARTNERID.KATURAGI:
				conversion = "17";
				break;
			case 11:
			case (int)PARTNERID.MIO:
				conversion = "18";
				break;
			case 20:
			case (int)PARTNERID.TOUDOU:
				conversion = "19";
				break;
			case 21:
			case (int)PARTNERID.NEON:
				conversion = "20";
				break;




			default:
				conversion = "none";
				break;

			}


            return conversion;
        }
        /// <summary>
        /// Its fallback is "-no name-" without spaces, unlike the one in GetSeName.
        /// </summary>
        public string GetVoiceName(VOICETYPE voice)
        {
            if (voicelist.ContainsKey(voice) == true)
            {
                return voicelist[voice];
            }
            return "-no name-";
        }
        /// <summary>
        /// リソースのファイルパスを作成して返す。
        /// AssetBundleから直接読み取る場合はこっちを利用
        /// </summary>
        public string CreatePass(VOICETYPE vtype, int id = 0, int id2 = 0)
        {
            // With id, the path is the character prefix plus the table entry, optionally followed
            // by a second character's prefix: HOME_VOICE_A with id 13 gives voice/06_04_0001, TALK
            // with ids 1 and 2 gives voice/00_04_1001, and an unmapped id gives
            // voice/none_04_0001. Without id the entry is used alone, which fits the entries that
            // are already full names. A VOICETYPE missing from voicelist makes the indexer throw
            // KeyNotFoundException.
            string pass = string.Empty;
            //IDの指定がある場合:
            if (id != 0)
            {
                string converted = IDConversion(id);

                string voicename = (id2 != 0) ? voicelist[vtype] + IDConversion(id2) : voicelist[vtype];
                pass = string.Format("voice/{0}{1}", converted, voicename);
            }
            //IDの指定がない場合

            else
            {
                pass = string.Format("voice/{0}", voicelist[vtype]);
            }

            return pass;
        }
        /// <summary>
        /// リソースのファイルパスを作成して返す。
        /// AssetBundleから直接読み取る場合はこっちを利用
        /// </summary>
        public string CreatePass2(string vtype, int id = 0, int id2 = 0)
        {
            // Same composition as CreatePass, with the file-name part passed in directly instead
            // of looked up.
            string pass = string.Empty;
            //IDの指定がある場合:
            if (id != 0)
            {
                string converted = IDConversion(id);

                string voicename = (id2 != 0) ? vtype + IDConversion(id2) : vtype;
                pass = string.Format("voice/{0}{1}", converted, voicename);
            }
            //IDの指定がない場合
            else
            {
                pass = string.Format("voice/{0}", vtype);
            }

            return pass;
        }
        /// <summary>
        /// AssetBundle対応版
        /// </summary>
        public void PlayVoiceByAssetBundle(VOICETYPE vtype, int id = 0, int id2 = 0)
        {
            // Skips playback entirely when the character's voice setting in UserData is off.
            if (!isVoiceOn(id))
            {
                return;
            }
            foreach (AudioSource seSource in voiceSources)
            {
                if (seSource.isPlaying == false)
                {
                    // The path is built only once an idle source exists; playback starts
                    // immediately with no delay.
                    string vname = CreatePass(vtype, id, id2);
                    seSource.clip = SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle(vname);

                    seSource.Play();

                    return;
                }
            }
        }
        public void PlayVoiceByAssetBundle(VOICETYPE vtype)
        {
            foreach (AudioSource seSource in voiceSources)
            {
                if (seSource.isPlaying == false)
                {
                    // Uses the enum name itself as the bundle path, e.g. "TALK", not the voicelist
                    // entry.
                    seSource.clip = SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle(vtype.ToString());

                    seSource.Play();

                    return;
                }
            }
        }
        /// <summary>
        /// UserDataと連動したボイスの制御
        /// </summary>
        private bool isVoiceOn(int characterId)
		{
			// Long ids are narrowed to short ids 1 to 21 and other values pass through unchanged;
			// the voice flag of the UserData character with the resulting id is returned.
			switch(characterId){
			case (int)PARTNERID.YUKARI:
				characterId = 1;
				break;
			case (int)PARTNERID.UTUGI:
				characterId = 2;
				break;
			case (int)PARTNERID.RETSU:
				characterId = 3;
				break;
			case (int)PARTNERID.WAKAMIYA:
				characterId = 4;
				break;
			case (int)PARTNERID.ONIZUKA:
				characterId = 5;
				break;
			case (int)PARTNERID.HOSHIKAWA:
				characterId = 6;
				break;
			case (int)PARTNERID.KARIYASU:
				characterId = 7;
				break;
			case (int)PARTNERID.KUROSAKI:
				characterId = 8;
				break;
			case (int)PARTNERID.HINAGA:
				characterId = 9;
				break;
			case (int)PARTNERID.KATURAGI:
				characterId = 10;
				break;
			case (int)PARTNERID.MIO:
				characterId = 11;
				break;
			case (int)PARTNERID.KIYOOKA:
				characterId = 12;
				break;
			case (int)PARTNERID.OUI:
				characterId = 13;
				break;
			case (int)PARTNERID.TOUKA:
				characterId = 14;
				break;
			case (int)PARTNERID.HAKUTO:
				characterId = 15;
				break;
			case (int)PARTNERID.HIRATA:
				characterId = 16;
				break;
			case (int)PARTNERID.TAIGA:
				characterId = 17;
				break;
			case (int)PARTNERID.KAZAMA:
				characterId = 18;
				break;
			case (int)PARTNERID.KURE:
				characterId = 19;
				break;
			case (int)PARTNERID.TOUDOU:
				characterId = 20;
				break;
			case (int)PARTNERID.NEON:
				characterId = 21;
				break;
			default:
				break;

			}


            return Singleton<UserData>.instance.GetCharacterByCharacterId(characterId).voice;
        }



        /// <summary>
        /// ボイステスト用の機能
        /// </summary>
        public void VoiceTest_Sample(bool isR18)
        {
            string sta;
            if (isR18 == false)
            {
                sta = "00_07_0005";
            }
            else
            {
                sta = "00_07_0005";
            }

            foreach (AudioSource seSource in voiceSources)
            {
                if (seSource.isPlaying == false)
                {
                    // Loads the sample from Resources under VoiceSample rather than from an asset
                    // bundle.
                    seSource.clip = (AudioClip)Resources.Load("VoiceSample/" + sta);

                    seSource.Play();
                    

                    return;
                }
            }
        }

        public void DummyPlay()
        {
            // Plays the Inspector-assigned source almost silently, with its volume set to 0.01
            // before Play.
            dummyClip.volume = 0.01f;
            dummyClip.Play();

        }
        public string TitleCall(bool isR18)
        
        {
            // Picks one title call at random, from 21 names with isR18 and 22 without, and returns
            // its voice path only when that character's voice is enabled, otherwise an empty
            // string.
            List<string> pass = new List<string>();

            if (isR18 == true)
            {
                pass = new List<string>() { "00_03_0002", 
                "01_03_0002", "02_03_0005",
                    "03_03_0002", "04_03_0002",
                    "05_03_0002", "06_03_0002",
                    "07_03_0002", "08_03_0002",
                    "09_03_0002", "10_03_0002",
                    "11_03_0002", "12_03_0002",
                    "13_03_0002", "14_03_0002",
                    "15_03_0002", "16_03_0002",
                    "17_03_0002", "18_03_0002",
                    "19_03_0002", "20_03_0002"
                };  
            }   //*R18
            else
            {
                pass = new List<string>() { "00_03_0001", 
                "01_03_0001", "02_03_0001","02_03_0004",
                    "03_03_0001", "04_03_0001",
                    "05_03_0001", "06_03_0001",
                    "07_03_0001", "08_03_0001",
                    "09_03_0001", "10_03_0001",
                    "11_03_0001", "12_03_0001",
                    "13_03_0001", "14_03_0001",
                    "15_03_0001", "16_03_0001",
                    "17_03_0001", "18_03_0001",
                    "19_03_0001", "20_03_0001"
                }; //*NON_R18
            }
            System.Random r = new System.Random();
            // The upper bound of Next is exclusive, so any index from 0 to Count-1 can be chosen.
            int count = r.Next(0, pass.Count);
            string fileName = pass[count];

            // The first two characters are the file prefix, e.g. 02_03_0004 gives 02.
            string strCharacterId = fileName.Substring(0, 2);

            Debug.Log("voiceName:" + fileName);
            Debug.Log("strCharacterId:" + strCharacterId);

            int characterId = 0;
            // A non-numeric prefix returns an empty string; the parsed number itself is only
            // logged, and the matching below works on the prefix string.
            if (int.TryParse(strCharacterId, out characterId) == false)
            {
                return string.Empty;
            }

            Debug.Log("characterId:" + characterId);

            // The parsed prefix is a voice file prefix and not a character id; the short id is
            // found by matching the prefix against IDConversion, for example "00" to 1 and "17"
            // to 10.
            int mappedId = 0;
            for (int i = 1; i <= 21; i++)
            {
                if (IDConversion(i) == strCharacterId)
                {
                    mappedId = i;
                    break;
                }
            }
            // A prefix with no match leaves mappedId 0, which is then looked up as it is.
            if (!Singleton<UserData>.instance.GetCharacterByCharacterId(mappedId).voice)
                return string.Empty;

            return "voice/" + fileName;
        }

        /// <summary>
        /// Returns the two home greetings for the current server hour: 5 to 9 gives A, 10 to 15 B,
        /// 16 to 18 C, 19 to 23 D because hour 18 is already taken by C, and 0 to 4 E. At 17:00
        /// with id 13 the result is voice/06_04_0005 and voice/06_04_0006.
        /// </summary>
        public List<string> TimeVoice(int id)
        {
            List<string> pathlist = new List<string>();
            int now = Utility.ServerTime.Now.Hour;


            if (5 <= now && now <= 9)
            {
                // string.Format with one extra argument returns the path unchanged, as the path
                // holds no format items.
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_A, id), ""));
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_A2, id), ""));
            }

            else if (10 <= now && now <= 15)
            {
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_B, id), ""));
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_B2, id), ""));
            }
            else if (16 <= now && now <= 18)
            {
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_C, id), ""));
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_C2, id), ""));
            }
            else if (18 <= now && now <= 23)
            {
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_D, id), ""));
                 pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_D2, id), ""));
            }
            else
            {
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_E, id), ""));
                pathlist.Add(string.Format(CreatePass(VOICETYPE.HOME_VOICE_E2, id), ""));
            }
            return pathlist;


        }











    }
}
