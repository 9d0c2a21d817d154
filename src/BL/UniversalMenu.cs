/*
 * Global navigation menu kept as a singleton: on Start it fills its eight button labels with
 * localized text once, and each public handler sends ScreenManager to one fixed screen without
 * playing a sound effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL {
	public class UniversalMenu : SingletonMonoBehaviour<UniversalMenu>
	{
		[SerializeField]
		private Text questbutton;

		[SerializeField]
		private Text charabutton;

		[SerializeField]
		private Text gachabutton;

		[SerializeField]
		private Text scenariobutton;

		[SerializeField]
		private Text raidbutton;

		[SerializeField]
		private Text shopbutton;

		[SerializeField]
		private Text menubutton;

		[SerializeField]
		private Text trainingbutton;

		// Use this for initialization
		void Start ()
		{
			// ChangeLanguale is called only from here, so the labels are written once, the first
			// time the object starts.
			ChangeLanguale();
		}

		/// <summary>
		/// Shows or hides the whole menu object; Unity runs Start only the first time the object is
		/// active.
		/// </summary>
		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		private void ChangeLanguale()
		{
			Utility.setText(questbutton, MD.TEXT.HOME_QUEST);
			Utility.setText(charabutton, MD.TEXT.HOME_CHARA);
			Utility.setText(gachabutton, MD.TEXT.HOME_GACHA);
			Utility.setText(scenariobutton, MD.TEXT.HOME_SCENARIO);
			Utility.setText(raidbutton, MD.TEXT.HOME_RAID);
			Utility.setText(shopbutton, MD.TEXT.HOME_SHOP);
			Utility.setText(menubutton, MD.TEXT.HOME_MENU);
			Utility.setText(trainingbutton, MD.TEXT.GLOBAL_GROW);
		}

		public void onQuestButton()
		{
			ScreenManager.instance.Next(ScreenName.QuestBattleSelect);
		}

		public void onCharaButton()
		{
			ScreenManager.instance.Next(ScreenName.Chara);
		}

		public void onGachaButton()
		{
			ScreenManager.instance.Next(ScreenName.Gacha);
		}

		public void onScenarioButton()
		{
			ScreenManager.instance.Next(ScreenName.HomeScenarioMainChapterSelect);
		}

		public void onShopButton()
		{
			ScreenManager.instance.Next(ScreenName.Shop);
		}

		public void onMenuButton()
		{
			ScreenManager.instance.Next(ScreenName.SubMenu);
		}

		public void onTrainingButton()
		{
			ScreenManager.instance.Next(ScreenName.CharaGrowCharaSelect);
		}

		/// <summary>
		/// Opens the same screen as onTrainingButton.
		/// </summary>
		public void AA()
		{
			ScreenManager.instance.Next(ScreenName.CharaGrowCharaSelect);
		}
	}
}
