/*
 * Shows a grid of non-player characters to choose one for growth. ScreenStart sets up the side
 * menu and disables scrolling when the tutorial manager reports the training tutorial. It waits
 * for the released-character API request, then builds the grid and starts the background music.
 * Released characters show their full name and open the growth screen through SetGrowChara. Other
 * characters show a placeholder name and cannot be pressed.
 */
using System.Collections;
using com.ootii.Messages;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace BL
{
	public class CharaGrowCharaSelect : ScreenBase
	{
		[SerializeField]
		private GameObject mCardIcon;

		[SerializeField]
		private Transform mContents;

		[SerializeField]
		private Sprite[] IconList;

		[SerializeField]
		private ScrollRect mScrollRect;

		public const int CHARA_TYPE_MAX = 21;

		protected override IEnumerator ScreenStart()
		{
			string scenename = "強化";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.TRAINING, scenename, delegate
			{
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home, null);
			}, true);
			bool isTutorial = SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(0);
			if (isTutorial)
			{
				this.mScrollRect.enabled = false;
			}
			// The grid is built only after this request finishes, so the IsCharacterRelease checks
			// run after it completes.
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetReleaseCharacter();
			this.ViewBaseCardList();
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_mixed"), null, true);
			yield break;
		}

		private void ViewBaseCardList()
		{
			int num = 0;
			using (List<BL.MD.Character>.Enumerator enumerator = Singleton<MasterData>.instance.characters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BL.MD.Character chara = enumerator.Current;
					// Characters flagged isPlayer are skipped, so only the other characters get
					// icons.
					if (!chara.isPlayer)
					{
						UnityEngine.Debug.Log(" // " + chara.id.ToString());
						GameObject gameObject = Utility.Instantiate(this.mCardIcon, this.mContents, true, chara.id.ToString());
						CharaIconSimple component = gameObject.GetComponent<CharaIconSimple>();
						// The texture number is the id minus one, padded to two digits, so id 1
						// loads chara_reinforce_00.
						gameObject.GetComponent<Image>().sprite = Utility.GetSprite(string.Format("Textures/Character/Grow/chara_reinforce_{0:D2}", chara.id - 1));
						if (Singleton<UserData>.instance.IsCharacterRelease(chara.id))
						{
							component.IconName.text = chara.GetFullName();
							gameObject.GetComponent<Button>().onClick.AddListener(delegate
							{
								SoundManager.instance.playSe(SE.ENTER, 0f, false);
								// Captures this iteration's chara, so each button passes its own
								// id.
								this.SetGrowChara(chara.id);
							});
							gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
						}
						else
						{
							component.IconName.text = "？？？";
							// Locked icons are disabled and their hover component is turned off.
							gameObject.GetComponent<ButtonExtention>().SetInteractable(false);
							gameObject.GetComponent<MouseHover>().enabled = false;
						}
						num++;
					}
				}
			}
		}

		/// <summary>
		/// Stores the chosen id as the selected partner, then moves to the character growth screen.
		/// </summary>
		public void SetGrowChara(int characterId)
		{
			Singleton<UserData>.instance.selectpartnerId = characterId;
			ScreenManager.instance.Next(ScreenName.CharaGrowChara, null, null);
		}
	}
}
