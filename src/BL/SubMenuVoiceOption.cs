/*
 * Voice on/off screen with one row per master character, each row named by its character id. Each
 * row's slider acts as a two-state switch, 1 for on and 0 for off, with matching handle sprite and
 * on/off labels. onValueChange reads the id back from the row name, flips the switch and saves it
 * to UserData.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
	/// <summary>
	/// サブメニュー/ボイスON/OFF
	/// </summary>
	public class SubMenuVoiceOption : ScreenBase
	{
		[SerializeField]
		private GameObject mChara;
		[SerializeField]
		private GameObject mContents;

		[SerializeField]
		private Sprite mSpriteBarHandle;
		[SerializeField]
		private Sprite mSpriteBarHandleOff;

		/// <summary>
		/// False until ScreenStart sets it after the list is built, so no enter sound plays before
		/// then.
		/// </summary>
		private bool isSe;

		protected override IEnumerator ScreenStart()
		{
			string scenename = BL.MD.Localize.getText(BL.MD.TEXT.SCENENAME_MENU_VOICE);

			ScreenManager.instance.GetSideMenu ().SetSideMenuType (SideMenu.SideMenuType.NONE, scenename, () => {
				ScreenManager.instance.Back (ScreenName.None);
			});

			ScreenManager.instance.SetHeaderMenu (false);

			ViewCharaList ();

			isSe = true;

			yield break;
		}

		/// <summary>
		/// キャラ一覧を表示
		/// </summary>
		private void ViewCharaList()
		{
			mContents.transform.DestroyChildren ();

			foreach (var elem in Singleton<MasterData>.instance.characters)
			{
				// キャラ作成
				var item = mChara.Instantiate(mContents.transform,true);
				// onValueChange parses this name back into the character id, so it must stay the
				// bare id.
				item.name = string.Format ("{0}", elem.id);

				var textName = item.transform.Find("TextName").GetComponent<Text>();
				var imageIcon = item.transform.Find("ImageIcon").GetComponent<Image>();

				textName.text = elem.GetFullName();

				bool voice = Singleton<UserData>.instance.GetCharacterByCharacterId(elem.id).voice;

				var slider = item.transform.Find("Slider").GetComponent<Slider>();
				if (voice)
				{	// キャラvoiceON
					slider.handleRect.gameObject.GetComponent<Image> ().sprite = mSpriteBarHandle;
				}
				else
				{	// キャラvoiceOFF
					slider.handleRect.gameObject.GetComponent<Image> ().sprite = mSpriteBarHandleOff;
				}
				slider.value = voice ? 1 :0;

				slider.transform.Find("TextOn").gameObject.SetActive(voice);
				slider.transform.Find("TextOff").gameObject.SetActive(!voice);

                // The player character always uses icon 00; others use id minus one in two digits,
                // so id 3 loads chara_icon_02.
                imageIcon.sprite = (elem.isPlayer) ? Utility.GetSprite("Textures/Character/Battle/chara_icon_00") : Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}",(elem.id - 1)));
            }

			// Saves once after every row has read its voice flag.
			Singleton<UserData>.instance.SaveUserData ();
		}

		public void onValueChange(Slider slider)
		{
			int characterId = 0;

			// The slider's parent is the row, so a name that is not an integer makes the call do
			// nothing.
			if (int.TryParse(slider.transform.parent.gameObject.name, out characterId) == false)
				return;

			if (isSe)
				SoundManager.instance.playSe(SE.ENTER);

			// Inverts the current state: 0 becomes 1 with the "on" handle, and anything else
			// becomes 0 with the "off" handle.
			if (slider.value == 0)
			{
				slider.handleRect.gameObject.GetComponent<Image> ().sprite = mSpriteBarHandle;
				slider.value = 1;
			}
			else 
			{
				slider.handleRect.gameObject.GetComponent<Image> ().sprite = mSpriteBarHandleOff;
				slider.value = 0;
			}

			bool voice = (slider.value == 1) ? true : false;

			slider.transform.Find("TextOn").gameObject.SetActive(voice);
			slider.transform.Find("TextOff").gameObject.SetActive(!voice);

			// Stores the new flag on the user's character and saves right away.
			Singleton<UserData>.instance.GetCharacterByCharacterId(characterId).voice = voice;
			Singleton<UserData>.instance.SaveUserData ();
		}
	}
}
