/*
 * Fills one partner row of the link list and opens that partner's talk list when clicked. SetUp
 * must run first, because it stores the partner character id that onClickTalkList writes to
 * UserData before moving to the talk list screen.
 */
namespace BL
{
	using UnityEngine;
	using UnityEngine.UI;
	
	public class PartnerNode : MonoBehaviour
	{
		/// <summary>
		/// キャラ名
		/// </summary>
		[SerializeField]
		private Text mTextName;

		
		/// <summary>
		/// 相性度合いSlider
		/// </summary>
		[SerializeField]
		private Slider mSliderPartner;

		/// <summary>
		/// ラベル相性Lv
		/// </summary>
		[SerializeField]
		private Text mTextLv;

		/// <summary>
		/// 相性経験値
		/// </summary>
		[SerializeField]
		private Text mTextExp;
		
		/// <summary>
		/// アイコン
		/// </summary>
		[SerializeField]
		private Image mImageIcon;

		[SerializeField]
		private ButtonExtention mButton;

		private int characterId;

		public void SetUp(UserPartner userPartner, int _characterId)
		{
			var masterData = MasterData.instance;
			// Partners that are not yet released show placeholder texts, an empty slider and a
			// disabled button.
			var isRelease = UserData.instance.IsCharacterRelease(_characterId);

			this.characterId = _characterId;
			this.mButton.SetInteractable(isRelease);
			if(isRelease)
			{
				var maxLv = MasterData.instance.GetConfigByTypeInt(MD.Config.TYPE.MAX_SENSITIVITY_LV);
				this.mTextLv.text = string.Format("<color=#f80784>{0}</color>/{1}", userPartner.lv, maxLv);
				this.mTextName.text = masterData.GetCharacterById(_characterId).GetFullName();
				this.mImageIcon.gameObject.SetActive(true);
				this.mImageIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", this.characterId - 1));

				// At or above the max level, the slider is full and zero remaining exp is shown.
				if (maxLv <= userPartner.lv)
				{
					this.mTextExp.text = string.Format("{0}", 0);
					this.mSliderPartner.value = 1f;
				}
				else
				{
					var needSensitivityValue = MasterData.instance.GetRequirePartnerExpByLevel(userPartner.lv);
					// Progress is the sensitivity gained since the current level began, divided by
					// what the level needs and truncated to a whole percent. For example, 30 of 80
					// gives 37, so the slider shows 0.37 and 50 is shown as remaining.
					var nowSensitivityValue = userPartner.sensitivity - masterData.GetPartnerExpByLevel(userPartner.lv);

					var topRate = (int)(((float)nowSensitivityValue / (float)needSensitivityValue) * 100f);
					this.mTextExp.text = string.Format("{0}", needSensitivityValue - nowSensitivityValue);
					this.mSliderPartner.value = topRate / 100f;
				}
			}
			else
			{
				this.mTextLv.text = "-";
				this.mTextName.text = "？？？";
				this.mTextExp.text = "-";
				this.mSliderPartner.value = 0f;
			}
		}

		/// <summary>
		/// 会話一覧に遷移
		/// </summary>
		public void onClickTalkList()
		{
			SoundManager.instance.playSe(BL.SE.ENTER);

			UserData.instance.partnerSelectCharacterId = this.characterId;

			ScreenManager.instance.Next(ScreenName.CharaTalkList, null);
		}
	}
}
