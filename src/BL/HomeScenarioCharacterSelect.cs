/*
 * Shows a two-page character picker. ScreenStart hides both pages, waits for the
 * released-character and user scenario API calls, adjusts each character object from master and
 * user data, then shows the first page. PageChange flips isFirstPage and swaps the pages behind a
 * fade to opaque and back. OnCharaDetailButton stores the chosen id in UserData before moving to
 * the story select screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BL;
using DG.Tweening;

namespace BL {
	// キャラクター選択（キャラごと物語選択画面）
	public class HomeScenarioCharacterSelect : ScreenBase {
		[SerializeField]
		private UnityEngine.UI.Image mImageFade;
		[SerializeField]
		private Button mButtonRight;
		[SerializeField]
		private Button mButtonLeft;
		[SerializeField]
		private GameObject mPage1;
		[SerializeField]
		private GameObject mPage2;
		[SerializeField]
		private List<GameObject> listCharacter;
		[SerializeField]
		private Sprite mSpriteBlank;

		/// <summary>
		/// Decides which arrow is visible: the right one on the first page and the left one on the
		/// second.
		/// </summary>
		private bool isFirstPage = true;

		protected override IEnumerator ScreenStart() {
			var scenename = "物語";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.SCENARIO, scenename, () => {
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
				return;
			}, true);
			mPage1.SetActive(false);
			mPage2.SetActive(false);
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetReleaseCharacter();
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();
			mButtonRight.gameObject.SetActive(isFirstPage);
			mButtonLeft.gameObject.SetActive(!isFirstPage);
			foreach (var chara in listCharacter) {
				int resourceId = 0;
				// Each character object's name is read as its resource id; an object whose name is
				// not a number is left untouched and gets no alert.
				if (!int.TryParse(chara.name, out resourceId)) {
					continue;
				}
				int partnerId = Singleton<MasterData>.instance.GetCharacterByResourceId(resourceId).id;
				// Locked characters keep their object but lose click and hover handling and show
				// the blank sprite at its native size.
				if (!Singleton<UserData>.instance.IsCharacterRelease(partnerId)) {
					chara.GetComponent<Button>().enabled = false;
					chara.GetComponent<MouseHover>().enabled = false;
					var image = chara.GetComponent<UnityEngine.UI.Image>();
					image.sprite = mSpriteBlank;
					image.SetNativeSize();
				}
				// The alert shows when the user has at least one scenario for this partner with a
				// count of 0.
				chara.transform.Find("ImageAlert").gameObject.SetActive( Singleton<UserData>.instance.userScenarioPartner.Count(elem => elem.GetPartnerId() == partnerId && elem.count == 0) > 0);
			}
			mPage1.SetActive(true);
			yield break;
		}

		public void OnCharaDetailButton(int id) {
			SoundManager.instance.playSe(SE.ENTER);
			Singleton<UserData>.instance.scenarioCharacterId = id;
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeScenarioCharacterStorySelect);
		}
		
		public void PageChange() {
			SoundManager.instance.playSeByAssetBundlep(AB_SE.PAGE);
			// The fade image blocks raycasts until the fade back to transparent completes, so
			// clicks can't land mid-transition.
			mImageFade.raycastTarget = true;
			isFirstPage = !isFirstPage;
			mButtonRight.interactable = isFirstPage;
			mButtonLeft.interactable = !isFirstPage;
			DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 1, Define.SCENARIO_FADE).OnComplete(() => {
				mPage1.SetActive(isFirstPage);
				mPage2.SetActive(!isFirstPage);
				mButtonRight.gameObject.SetActive(isFirstPage);
				mButtonLeft.gameObject.SetActive(!isFirstPage);
				DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 0, Define.SCENARIO_FADE).OnComplete(() => {
					mImageFade.raycastTarget = false;
				});
			});
		}
	}
}
