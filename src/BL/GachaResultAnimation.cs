/*
 * Drives a gacha result animation: it reads the pulled results from
 * OtherData.instance.gacharesults, looks each card up with MasterData.instance.GetCardById, and
 * uses rarity to choose card-back sprites, flash effects, a gauge sprite and sound effects. Start
 * begins a coroutine that waits for layer 0 of the attached Animator to finish its current state,
 * then spawns the nextanime prefab under the front screen and destroys this object. Callers can
 * pick other wait-then-act coroutines through the SetUp methods or through coTap and coSetCard.
 * Update redraws the gauge label every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BL
{
	
	public class GachaResultAnimation : MonoBehaviour
	{
		[SerializeField] private Image character;
		[SerializeField] private Text skill;
		[SerializeField] private Text skillRuby;
		[SerializeField] private GameObject nextanime;
		[SerializeField] List<Sprite> gagecolor = new List<Sprite>();
		[SerializeField] private Image gagevar;
		[SerializeField] private Image guage;
		[SerializeField] private Text guageparcent;
		[SerializeField] private Button tappanel;
		/// <summary>
		/// Reference gauge width: a guage width equal to W shows as 10 in the label, so a width of
		/// 264.5 shows 5/10.
		/// </summary>
		private float W = 529;
		[SerializeField] private List<GameObject> FlashEffect = new List<GameObject>();
		/// <summary>
		/// When this list holds exactly one image, the methods below skip activation, index
		/// advancing, hiding and effect cleanup, so every result writes into that one image.
		/// </summary>
		public List<Image> cardbacks = new List<Image>();

		/// <summary>
		/// Indexes into cardbackimages, so the sprite order set in the inspector must match.
		/// </summary>
		private enum CARDR_IMG
		{
			SLIVER = 0,
			GOLD = 1,
			RAINBOW = 2
		}
		private enum CARD_RAREIT
		{
			RARE1 = 1,
			RARE2 = 2,
			RARE3 = 3,
			RARE4 = 4
		}
		/// <summary>
		/// Indexes into FlashEffect, which needs at least three entries.
		/// </summary>
		private enum FLASH
		{
			SLIVER = 0,
			GOLD = 1,
			RAINBOW = 2
		}
		/// <summary>
		/// Indexes into gagecolor, which needs five sprites to cover every case in
		/// GageVarColorChange.
		/// </summary>
		private enum GAGECOLOR
		{
			WHITE = 0,
			BLUE = 1,
			GREEN = 2,
			RED = 3,
			PURPLE = 4
		}

		/// <summary>
		/// Keeps only the flash effect for the highest rarity among type-4 results and destroys the
		/// other two. flashnum starts at 1, so having no type-4 results falls into the RARE1 case.
		/// For example, rarities 2 and 3 give flashnum 3, which destroys SLIVER and RAINBOW. A
		/// maximum above 4 matches no case, so all three effects stay.
		/// </summary>
		public void SetFileOpenLight()
		{
			int flashnum = 1;
			foreach(var gacharesult in OtherData.instance.gacharesults)
			{
				if (gacharesult.type == 4)
				{
					var card = MasterData.instance.GetCardById(gacharesult.cardId);
					if(flashnum < card.rarity)
					{
						flashnum = card.rarity;
					}
				}
			}
			switch (flashnum)
			{
				case (int)CARD_RAREIT.RARE1:
				case (int)CARD_RAREIT.RARE2:
					Destroy(FlashEffect[(int)FLASH.GOLD].gameObject);
					Destroy(FlashEffect[(int)FLASH.RAINBOW].gameObject);
					break;

				case (int)CARD_RAREIT.RARE3:
					Destroy(FlashEffect[(int)FLASH.SLIVER].gameObject);
					Destroy(FlashEffect[(int)FLASH.RAINBOW].gameObject);

					break;

				case (int)CARD_RAREIT.RARE4:
					Destroy(FlashEffect[(int)FLASH.SLIVER].gameObject);
					Destroy(FlashEffect[(int)FLASH.GOLD].gameObject);
					break;
			}
		}
		/// <summary>
		/// Paired with cardbacks by index, so it needs at least as many entries as cardbacks.
		/// </summary>
		[SerializeField] private List<GameObject> reportpoen = new List<GameObject>();
		[SerializeField] private List<Sprite> cardbackimages = new List<Sprite>();
		/// <summary>
		/// Assigns back sprites in reverse result order, so the last result lands in cardbacks[0].
		/// Rarity 4 gets RAINBOW and rarity 3 gets GOLD. Any other rarity, or a result that is not
		/// type 4, gets SLIVER. With more than one back, there must be at least as many backs as
		/// results.
		/// </summary>
		public void SetCardBackImage()
		{
			HideCard();
			// The explicit type argument selects LINQ's Reverse, which builds a reversed copy and
			// leaves the shared list in its order.
			var gacharesults = OtherData.instance.gacharesults.Reverse<BL.MD.GachaResult>().ToList();
			int cardnum = 0;
			foreach (var gacharesult in gacharesults)
			{
				if (cardbacks.Count != 1)
				{
					cardbacks[cardnum].gameObject.SetActive(true);
					reportpoen[cardnum].SetActive(false);
				}
				Debug.Log(string.Format("cardID:{0},ItemType:{1}", gacharesult.cardId, gacharesult.type));
				if (gacharesult.type == 4)
				{
					var card = MasterData.instance.GetCardById(gacharesult.cardId);
					if (card.rarity == (int)CARD_RAREIT.RARE4)
					{
						cardbacks[cardnum].sprite = cardbackimages[(int)CARDR_IMG.RAINBOW];
					}
					else if (card.rarity == (int)CARD_RAREIT.RARE3)
					{
						cardbacks[cardnum].sprite = cardbackimages[(int)CARDR_IMG.GOLD];
					}
					else
					{
						cardbacks[cardnum].sprite = cardbackimages[(int)CARDR_IMG.SLIVER];
					}
				}
				else
				{
					cardbacks[cardnum].sprite = cardbackimages[(int)CARDR_IMG.SLIVER];
				}

				if (cardbacks.Count != 1) { cardnum++; }
			}

			// Runs after the loop has deactivated reportpoen entries for every filled index, so
			// only entries beyond the result count can still be active and have their children
			// removed.
			DeleteOpenEffect();
		}
		private void HideCard()
		{
			if (cardbacks.Count == 1) { return; }
			foreach (var cardback in cardbacks)
			{
				cardback.gameObject.SetActive(false);
			}
		}

		private void DeleteOpenEffect()
		{
			if (cardbacks.Count == 1) { return; }

			int cardnum = 0;
			foreach (var obj in cardbacks)
			{
				if(reportpoen[cardnum].activeSelf == true)
				GameObjectExtentions.DestroyChildren(reportpoen[cardnum]);
				cardnum++;
				
			}
		}


		/// <summary>
		/// Disables tappanel before waiting. Once layer 0's normalizedTime is below 1, it enables
		/// the panel and adds a listener that runs action and destroys this object. Each call adds
		/// another listener.
		/// </summary>
		public IEnumerator coTap(Action action = null)
		{
			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo animeInfo = animator.GetCurrentAnimatorStateInfo(0);
			tappanel.interactable = false;
			while (true)
			{
				// animeInfo is re-read on each pass, and the loop waits a frame until the
				// condition holds.
				animeInfo = animator.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.normalizedTime < 1.0f)
				{
					tappanel.interactable = true;
					tappanel.onClick.AddListener(() =>
					{
						if (action != null)
						{
							action();
						}
						Destroy(this.gameObject);
					});
					break;
				}
				yield return null;
			}
			yield return null;
		}
		/// <summary>
		/// Uses the same wait as coTap, but runs action and destroys this object right away instead
		/// of waiting for a tap.
		/// </summary>
		public IEnumerator coSetCard(Action action = null)
		{

			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo animeInfo = animator.GetCurrentAnimatorStateInfo(0);
			while (true)
			{
				animeInfo = animator.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.normalizedTime < 1.0f)
				{
					if (action != null)
					{
						action();
					}
					Destroy(this.gameObject);
					break;
				}
				yield return null;
			}
			yield return null;
		}
		public void SetTapPanelInteractable(bool isactive)
		{
			tappanel.interactable = isactive;
		}
		/// <summary>
		/// Picks the sound by comparing against the back sprite that SetCardBackImage set, so num
		/// must index a back filled there. GOLD and RAINBOW backs both play GACHA_b3, and a sprite
		/// matching none of the three plays nothing.
		/// </summary>
		public IEnumerator OpenSE(int num)
		{
			if (cardbacks[num].sprite == cardbackimages[(int)CARDR_IMG.SLIVER])
			{
				Debug.Log("★2以下ＳＥ jin_gacha_b1");
				SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_b2,0,false);
			}
			else if (cardbacks[num].sprite == cardbackimages[(int)CARDR_IMG.GOLD])
			{
				Debug.Log("★3ＳＥ jin_gacha_b2");
				SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_b3, 0, false);
			}
			else if (cardbacks[num].sprite == cardbackimages[(int)CARDR_IMG.RAINBOW])
			{
				Debug.Log("★4ＳＥ jin_gacha_b3");
				SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_b3, 0, false);
			}
			yield return null;
		}
		/// <summary>
		/// The panel is destroyed only when action is non-null; with a null action, a tap does
		/// nothing.
		/// </summary>
		public void SetTapAction(Action action)
		{
			tappanel.onClick.AddListener(() =>
			{
				if (action != null)
				{
					action();
					Destroy(tappanel.gameObject);
				}
			});
		}
		/// <summary>
		/// Leaves the panel in place, so every tap runs action again.
		/// </summary>
		public void SetTapAction2(Action action)
		{
			tappanel.onClick.AddListener(() =>
			{
				if (action != null)
				{
					action();
				}
			});
		}
		void Update()
		{
			ViewGuageParcent();
		}
		public void Name(string m)
		{
		}
		/// <summary>
		/// Derives the label from guage's width each frame, so the label follows any animation of
		/// that width. For example, a width of 370.3 gives 370.3 / 529 * 10 = 7, shown as 7/10; a
		/// value of 6.5 rounds away from zero to 7.
		/// </summary>
		private void ViewGuageParcent()
		{

			if (guage == null) { return; }

			if (guageparcent != null)
			{
				// The label is hidden when there are fewer than 9 results, but its text is still
				// updated.
				if(OtherData.instance.gacharesults.Count < 9)
				{
					guageparcent.enabled = false;
				}
				RectTransform rectTransform = guage.GetComponent<RectTransform>();
				float sizeW = rectTransform.sizeDelta.x;
				float nowGage = sizeW / W * 10;
				guageparcent.text = string.Format("{0}/{1}", Math.Round(nowGage, MidpointRounding.AwayFromZero), 10);
			}
		}
		[SerializeField] private List<Image> papers;

		/// <summary>
		/// At the first result with no card in MasterData, hides every paper image, raises the
		/// Animator speed to 1.5 and stops. If every result has a card, nothing changes.
		/// </summary>
		public void InVisivlePaper()
		{
			foreach (var gacharesult in OtherData.instance.gacharesults)
			{
				var card = MasterData.instance.GetCardById(gacharesult.cardId);
				if (card == null)
				{
					foreach (var paper in papers)
					{
						paper.enabled = false;
					}
					Animator animator = this.GetComponent<Animator>();
					animator.speed = 1.5f;
					return;
				}
			}
		}
		/// <summary>
		/// Destroy only takes effect at the end of the frame, so the loop keeps running after a
		/// missing card is found.
		/// </summary>
		public void CheckFileDelete()
		{
			foreach (var gacharesult in OtherData.instance.gacharesults)
			{
				var card = MasterData.instance.GetCardById(gacharesult.cardId);
				if (card == null)
				{
					Destroy(this.gameObject);
				}
			}

		}
		/// <summary>
		/// Uses the highest rarity among results that have a card. No cards leaves numrare at 0,
		/// which selects WHITE. For example, rarities 1 and 3 select RED, and values above 4 only
		/// log.
		/// </summary>
		public void GageVarColorChange()
		{
			if(gagevar == null)
			{
				return;
			}
			int numrare = 0;

			foreach (var gacharesult in OtherData.instance.gacharesults)
			{
				var card = MasterData.instance.GetCardById(gacharesult.cardId);
				if (card == null) { continue; }

				if(numrare < card.rarity)
				{
					numrare = card.rarity;
				}

				

			}

			switch (numrare)
			{
				//白
				case 0:
					gagevar.sprite = gagecolor[(int)GAGECOLOR.WHITE];
					break;
				//青
				case (int)CARD_RAREIT.RARE1:
					gagevar.sprite = gagecolor[(int)GAGECOLOR.BLUE];

					break;
				case (int)CARD_RAREIT.RARE2:
					gagevar.sprite = gagecolor[(int)GAGECOLOR.GREEN];

					break;
				//赤
				case 3:
					gagevar.sprite = gagecolor[(int)GAGECOLOR.RED];

					break;
				//紫
				case (int)CARD_RAREIT.RARE4:
					gagevar.sprite = gagecolor[(int)GAGECOLOR.PURPLE];
					break;
				default:
					Debug.Log("==========レア度不明============");
					break;
			}
		}

		/// <summary>
		/// 再生終了時に自分を破棄
		/// </summary>
		void Start()
		{
			// Runs with no action, so an object that has nextanime set hands over to it after its
			// animation ends, even when no SetUp method is called.
			StartCoroutine(CoroutineAnimation());
			GageVarColorChange();
		}

		public void SetUp(Action action)
		{
			// Runs action and then destroys this object once the animation ends.
			StartCoroutine(CoroutineAnimationEndDestroy(action));
		}
		public void SetUp2(Action action)
		{
			// Starts the same coroutine as SetUpResult, which runs action but keeps this object
			// alive.
			StartCoroutine(GetCardAnimation(action));
		}
		//ガチャで連続がほしいほうつかう
		public void SetUpContinuous(Action action)
		{
			StartCoroutine(CoroutineAnimation(action));
		}
		public void SetUpResult(Action action)
		{
			StartCoroutine(GetCardAnimation(action));
		}
		private IEnumerator CoroutineAnimationEndDestroy(Action action = null)
		{
			var animator = GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);

				// normalizedTime reaches 1 when the current state first finishes playing.
				if (animInfo.normalizedTime >= 1.0f)
				{
					break;
				}
				else
				{
					yield return null;
				}
			}

			if (action != null)
			{
				action();
			}
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Ensures nextanime is instantiated only once if both Start and SetUpContinuous run
		/// CoroutineAnimation.
		/// </summary>
		private bool nextanimeStarted = false;

		private IEnumerator CoroutineAnimation(Action action = null)
		{
			var animator = GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);

				if (animInfo.normalizedTime >= 1.0f)
				{
					break;
				}
				else
				{
					yield return null;
				}
			}

			if (action != null)
			{
				action();
			}
			// Without nextanime, this object remains after action runs.
			if (nextanime != null && !nextanimeStarted)
			{
				nextanimeStarted = true;
				GameObject obj = Instantiate(nextanime);
				obj.gameObject.SetActive(true);
				// Passing false keeps the prefab's local layout under the front screen.
				obj.transform.SetParent(BL.ScreenManager.instance.GetFront().transform, false);
				Destroy(this.gameObject);
			}
		}

		private IEnumerator GetCardAnimation(Action action = null)
		{
			var animator = GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);

				if (animInfo.normalizedTime >= 1.0f)
				{
					break;
				}
				else
				{
					yield return null;
				}
			}
			if (action != null)
			{
				action();
			}

			yield return null;
		}
		public void ViewAnimationEnd()
		{
			var animator = GetComponent<Animator>();
			// The very high speed drives the current state to normalizedTime 1 quickly, which
			// releases the coroutines waiting for that point.
			animator.speed = 1000f;

		}
	}
}
