/*
 * Popup for recommended deck building, where one parameter toggle from a toggle group and any
 * number of attribute toggles are passed to UserData.SortFilterUserDeck for the given deck. Setup
 * binds the yes and close buttons and scales the panel in. closeAction scales it out, runs the
 * chosen action, then destroys or hides the panel. resetButton restores the default choice of HP
 * with no attributes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

namespace BL
{
	public class DeckRecommended : MonoBehaviour
	{
		[SerializeField]
		ToggleGroup mParameterToggleGroup = null;
		[SerializeField]
		List<Toggle> mParameterToggleList;
		[SerializeField]
		List<Toggle> mAttributeToggleList;
		[SerializeField]
		Button yesButton = null;
		[SerializeField]
		Button noButton = null;
		[SerializeField]
		Button closeButton = null;
		[SerializeField]
		Image baseImage = null;
		bool isCloseDestory = false;

		//翻訳
		[SerializeField] Text ablity;
		[SerializeField] Text balance;
		[SerializeField] Text hp;
		[SerializeField] Text atk;
		[SerializeField] Text def;
		[SerializeField] Text optimum;
		[SerializeField] Text clear;
		[SerializeField] Text cancle;
		[SerializeField] Text decision;//決定
		[SerializeField] Text attribute;//属性
		[SerializeField] Text attribute0;
		[SerializeField] Text attribute1;
		[SerializeField] Text attribute2;
		[SerializeField] Text attribute3;


		public void GetSortFilterUserDeck(int deckid)
		{
			Debug.Log("deckid:"+deckid);
			// The parameter key is the active toggle's GameObject name; with no toggle on,
			// FirstOrDefault gives null here.
			Toggle activeToggle = mParameterToggleGroup.ActiveToggles().FirstOrDefault();

			List<int> attributes = new List<int>();
			foreach (Toggle toggle in mAttributeToggleList)
			{
				if (toggle.isOn)
				{
					int a = 0;
					// Attribute toggles are named by their integer value; names that don't parse
					// are skipped, so no toggles on gives an empty list.
					if (int.TryParse(toggle.gameObject.name, out a))
					{
						attributes.Add(a);
					}
				}
			}
			//最適編成で常に更新する---ここから (プレイヤープリファレンス本来の使い方じゃないかも)
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_ID, deckid);
			// Runs after the deck id has been written to PlayerPrefs, which is where CheckDeckEdit
			// reads it.
			Singleton<UserData>.instance.SortFilterUserDeck(deckid,activeToggle.gameObject.name, attributes);
		}

		public void Setup(System.Action yesAction,bool isViewBestButton, bool _isCloseDestory = false)
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			// Removing old listeners first keeps repeated Setup calls from stacking actions on the
			// buttons.
			yesButton.onClick.RemoveAllListeners();
			yesButton.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.ENTER);
				closeAction(yesAction);
			});
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.CANCEL);
				closeAction(null);
			});
			isCloseDestory = _isCloseDestory;

			var rectTrans = baseImage.GetComponent<RectTransform>();
			// DOTween reads the start scale when the tween begins playing, so setting zero on the
			// next line makes the panel grow from 0 to 1 over 0.2 s.
			rectTrans.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			rectTrans.localScale = Vector3.zero;
		}

		void closeAction(System.Action action)
		{
			var rectTrans = baseImage.GetComponent<RectTransform>();
			// The action runs only after the shrink finishes; the panel is then destroyed if Setup
			// asked for it, otherwise hidden for reuse.
			rectTrans.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
			{
				if (action != null)
				{
					action();
				}
				if (isCloseDestory)
				{
					Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
			});
		}

		public void resetButton()
		{
			SoundManager.instance.playSe(SE.CANCEL);
			// Reset turns every attribute off and leaves HP as the only parameter choice.
			foreach (var item in mAttributeToggleList)
			{
				item.isOn = false;
			}
			mParameterToggleList[0].isOn = false;//平均値
			mParameterToggleList[1].isOn = true;//HP偏差値
			mParameterToggleList[2].isOn = false;//攻撃偏差値
			mParameterToggleList[3].isOn = false;//防御偏差値
		}


		void Localize()
		{
			Utility.setText(ablity, MD.TEXT.ABLITY);
			Utility.setText(balance, MD.TEXT.BALANCE_DEVATION);
			Utility.setText(hp, MD.TEXT.HP_DEVATION);
			Utility.setText(atk, MD.TEXT.ATTACK_DEVATION);
			Utility.setText(def, MD.TEXT.DEFENSE_DEVATION);
			Utility.setText(optimum, MD.TEXT.OPTIMUM);
			Utility.setText(clear, MD.TEXT.CLEAR);
			Utility.setText(cancle, MD.TEXT.CANCLE);
			Utility.setText(decision, MD.TEXT.DECISION);
			Utility.setText(attribute, MD.TEXT.ATTRIBUTE);
			Utility.setText(attribute0, MD.TEXT.ATTRIBUTE_RED);
			Utility.setText(attribute1, MD.TEXT.ATTRIBUTE_BLUE);
			Utility.setText(attribute2, MD.TEXT.ATTRIBUTE_GREEN);
			Utility.setText(attribute3, MD.TEXT.ATTRIBUTE_YELLOW);
		}


		public void ValueChange(UnityEngine.UI.Toggle toggle)
		{
			// Only plays a sound; the toggle states are read later by GetSortFilterUserDeck.
			SoundManager.instance.playSe(SE.ENTER);
		}
		

	}
}
