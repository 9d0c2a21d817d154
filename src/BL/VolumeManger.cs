/*
 * Syncs three sliders with SoundManager's BGM, SE and voice volumes, with slider values ten times
 * the stored values. Each setter writes the value back, saves it and mirrors it into Utage's sound
 * manager. Two test methods play a sample SE or voice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// サブメニュー/ボリューム調整
	/// </summary>
	public class VolumeManger : MonoBehaviour
	{
		//スライダー
		[SerializeField]
		private Slider bgmslider;
		[SerializeField]
		private Slider seslider;
		[SerializeField]
		private Slider allvoiceslider;

		void Start()
		{
			SetValue ();
		}

		public void SetValue()
		{
			// For example, a stored volume of 0.7 shows as 7 on the slider.
			bgmslider.value = SoundManager.instance.volume.bgm * 10;
			seslider.value = SoundManager.instance.volume.se * 10;
			allvoiceslider.value = SoundManager.instance.volume.voice * 10;

			Debug.Log ("BGM " + (SoundManager.instance.volume.bgm * 10).ToString ());
			Debug.Log ("SE " + (SoundManager.instance.volume.se * 10).ToString ());
			Debug.Log ("voice " + (SoundManager.instance.volume.voice * 10).ToString ());
		}

		public void SetBGMVolume()
		{
 			// Reverses the scaling: slider 7 stores 0.7.
 			SoundManager.instance.volume.bgm = bgmslider.value / 10;
			SoundManager.instance.SaveBGM ();
			SoundManager.instance.DummyPlay ();

			// Mirrored so Utage audio uses the same BGM volume.
			Utage.SoundManager.GetInstance().BgmVolume = SoundManager.instance.volume.bgm;
		}

		public void SetSEVolume()
		{
			SoundManager.instance.volume.se = seslider.value / 10;
			SoundManager.instance.SaveSE ();

			Utage.SoundManager.GetInstance().SeVolume = SoundManager.instance.volume.se;
		}

		public void SetAllVoiceVolume()
		{
			SoundManager.instance.volume.voice = allvoiceslider.value / 10;
			SoundManager.instance.SaveVoice ();

			Utage.SoundManager.GetInstance().VoiceVolume = SoundManager.instance.volume.voice;
		}
		//テスト再生用
		public void VolumeTest_SE()
		{
			SoundManager.instance.playSe (SE.SUBMENU_TEST);
		}
		//テスト再生用
		public void VolumeTest_VOICE()
		{
			// Passes APIManager's isR18 flag through to the voice sample.
			SoundManager.instance.VoiceTest_Sample (APIManager.instance.isR18);
		}
	}
}
