/*
 * Fills and animates the card detail dialog that CharaCardCollection instantiates. SetCardDetail
 * must be called once after instantiation. It loads the large card image for the given evolution
 * and sets the texts. It splits the flavor text into up to three blocks sized by line count, then
 * picks the attribute and rarity sprites, the release type icon and the voice button. Finally it
 * scales the base from zero to one. SetCardZoom reuses the stored card and evolution, and
 * CloseDialog shrinks the base before destroying the dialog.
 */
namespace BL
{
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public class MasterCardDetail : MonoBehaviour
	{
		/// <summary>
		/// ベース
		/// </summary>
		[SerializeField]
		private RectTransform mBase;

		[SerializeField]
		private GameObject imageBase;

		/// <summary>
		/// リリースタイプ(うけせめ)
		/// </summary>
		[SerializeField]
		private Image mReleaseType;

		/// <summary>
		/// レアプレハブ
		/// </summary>
		[SerializeField]
		private GameObject mRare;

		/// <summary>
		/// レア親オブジェクト
		/// </summary>
		[SerializeField]
		private Transform mRareParent;
		
		/// <summary>
		/// レアスプライト
		/// </summary>
		[SerializeField]
		private List<Sprite> mListSpriteRare;
		
		/// <summary>
		/// タイトル
		/// </summary>
		[SerializeField]
		private Text mTextName;

		/// <summary>
		/// キャラ名
		/// </summary>
		[SerializeField]
		private Text mTextCharacterName;

		/// <summary>
		/// キャラ名ローマ字
		/// </summary>
		[SerializeField]
		private Text mTextCharacterNameRoman;

		/// <summary>
		/// フレーバー
		/// </summary>
		[SerializeField]
		private Text mTextFlavor;

		/// <summary>
		/// ボイス
		/// </summary>
		[SerializeField]
		private Button mButtonVoice = null;

		/// <summary>
		/// カードズーム用プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mCardZoom = null;

		/// <summary>
		/// 属性スプライト
		/// </summary>
		[SerializeField]
		private List<Sprite> mListAttribute;

		/// <summary>
		/// 属性
		/// </summary>
		[SerializeField]
		private Image mImageAttribute;

		/// <summary>
		/// カード画像
		/// </summary>
		[SerializeField]
		private Image mImageCharacter;

		/// <summary>
		/// フレーバー1領域
		/// </summary>
		[SerializeField]
		private RectTransform mRectTransformFlavor1 = null;

		/// <summary>
		/// フレーバー1テキスト
		/// </summary>
		[SerializeField]
		private Text mTextFlavor1 = null;

		/// <summary>
		/// フレーバー2領域
		/// </summary>
		[SerializeField]
		private RectTransform mRectTransformFlavor2 = null;

		/// <summary>
		/// フレーバー2テキスト
		/// </summary>
		[SerializeField]
		private Text mTextFlavor2 = null;

		/// <summary>
		/// フレーバー3領域
		/// </summary>
		[SerializeField]
		private RectTransform mRectTransformFlavor3 = null;

		/// <summary>
		/// フレーバー3テキスト
		/// </summary>
		[SerializeField]
		private Text mTextFlavor3 = null;

		/// <summary>
		/// キャラアイコン
		/// </summary>
		[SerializeField]
		private Image mImageCharacterIcon;

		/// <summary>
		/// Card kept from SetCardDetail, together with the evolution below, so SetCardZoom can
		/// build the zoom image for the same form.
		/// </summary>
		private MD.Card ZoomData;

		private EVOLUTION baseevolution;

		private string card_name;
		/// <summary>
		/// マスターカード詳細を設定
		/// </summary>
		/// <param name="id">Card identifier.</param>
		/// <param name="evolution">Evolution.</param>
		public void SetCardDetail(int id, EVOLUTION evolution)
		{
			SoundManager.instance.playSe(BL.SE.WINDOW_OPEN);
			var cd = MasterData.instance.GetCardById(id);
			this.baseevolution = evolution;

			StartCoroutine(Utility.AssetBundle.coSetSprite(this.mImageCharacter, cd.id, Utility.CardType.LARGE, evolution));

			this.ZoomData = cd;

			this.mTextName.text = string.Format("{0}", cd.name);

			var charadata = MasterData.instance.GetCharacterById(cd.characterId);
			this.mTextCharacterName.text= charadata.GetFullName();

			this.mTextCharacterNameRoman.text = charadata.name_roman;
			this.mTextFlavor.text = cd.flavor;
			// The path index is the character id minus one, padded to two digits, so id 3 loads
			// chara_icon_02.
			this.mImageCharacterIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", charadata.id - 1));

			// Blank lines separate the flavor blocks. Empty pieces are dropped, so several blank
			// lines in a row do not create empty blocks, and any text past the third block is not
			// shown.
			var flavor = cd.flavor.Split(new string[] {"\n\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			if(flavor.Length > 0)
			{
				this.mTextFlavor1.text = flavor[0];
				var _tg = new TextGenerator();
				// TextGenerator lays the text out with the Text component's own settings and size
				// to count its wrapped lines before anything is drawn.
				_tg.Populate(this.mTextFlavor1.text, this.mTextFlavor1.GetGenerationSettings(this.mTextFlavor1.GetComponent<RectTransform>().sizeDelta));
				var line = _tg.lineCount;
				// From five lines up, the first block's area grows to 40 units per line; for
				// example, 6 lines gives height 240. The second and third blocks grow from four
				// lines up.
				if(line >= 5)
				{
					this.mRectTransformFlavor1.sizeDelta = new Vector2(this.mRectTransformFlavor1.sizeDelta.x, line * 40);
				}
			}
			if(flavor.Length > 1)
			{
				this.mTextFlavor2.text = flavor[1];
				var _tg = new TextGenerator();
				_tg.Populate(this.mTextFlavor2.text, this.mTextFlavor2.GetGenerationSettings(this.mTextFlavor2.GetComponent<RectTransform>().sizeDelta));
				var line = _tg.lineCount;
				if(line >= 4)
				{
					this.mRectTransformFlavor2.sizeDelta = new Vector2(this.mRectTransformFlavor2.sizeDelta.x, line * 40);
				}
			}
			else
			{
				// Blocks with no text are hidden instead of left empty, so the first block is the
				// only one that is never hidden here.
				this.mRectTransformFlavor2.gameObject.SetActive(false);
			}
			if(flavor.Length > 2)
			{
				this.mTextFlavor3.text = flavor[2];
				var _tg = new TextGenerator();
				_tg.Populate(this.mTextFlavor3.text, this.mTextFlavor3.GetGenerationSettings(this.mTextFlavor3.GetComponent<RectTransform>().sizeDelta));
				var line = _tg.lineCount;
				if(line >= 4)
				{
					this.mRectTransformFlavor3.sizeDelta = new Vector2(this.mRectTransformFlavor3.sizeDelta.x, line * 40);
				}
			}
			else
			{
				this.mRectTransformFlavor3.gameObject.SetActive(false);
			}

			// mListAttribute must be ordered attack, balance, defense, HP in the inspector; any
			// other attribute keeps the prefab sprite.
			switch (cd.attribute)
			{
				case MD.Attribute.ATTACK:
					this.mImageAttribute.sprite = this.mListAttribute[0];
					break;
				case MD.Attribute.BALANCE:
					this.mImageAttribute.sprite = this.mListAttribute[1];
					break;
				case MD.Attribute.DEFENSE:
					this.mImageAttribute.sprite = this.mListAttribute[2];
					break;
				case MD.Attribute.HP:
					this.mImageAttribute.sprite = this.mListAttribute[3];
					break;
			}

			// Makes one star per rarity point; for example, rarity 3 makes three stars. Each star
			// is tinted by evolution: index 3 for FRIEND, 2 for SEME forms, 1 for UKE forms and 0
			// otherwise.
			for(var i = 0; i < cd.rarity; i++)
			{
				var rare = Utility.Instantiate(this.mRare, mRareParent, true);
				var image = rare.GetComponent<Image>();
				switch (evolution)
				{
					case EVOLUTION.FRIEND:
						image.sprite = this.mListSpriteRare[3];
						break;
					case EVOLUTION.SEME_BEFORE:
					case EVOLUTION.SEME:
						image.sprite = this.mListSpriteRare[2];
						break;
					case EVOLUTION.UKE_BEFORE:
					case EVOLUTION.UKE:
						image.sprite = this.mListSpriteRare[1];
						break;
					case EVOLUTION.NORMAL:
						image.sprite = this.mListSpriteRare[0];
						break;
					default:
						image.sprite = this.mListSpriteRare[0];
						break;
				}

				// The release icon is set inside the loop, so each star sets it again to the same
				// result, and with rarity 0 it keeps its prefab state. Rarity 4 takes the icon
				// from the evolution, rarity 2 and 3 take it from the card's tree, and any other
				// rarity hides it.
				if(cd.rarity == 4)
				{
					mReleaseType.enabled = true;

					switch (evolution)
					{
						case EVOLUTION.SEME_BEFORE:
						case EVOLUTION.SEME:
							mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
							break;
						case EVOLUTION.UKE_BEFORE:
						case EVOLUTION.UKE:
							mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
							break;
						default:
							mReleaseType.enabled = false;
							break;
					}
				}
				else if(cd.rarity == 2 || cd.rarity == 3)
				{
					mReleaseType.enabled = true;

					switch ((CharaTree)cd.treeId)
					{
						case CharaTree.SEME_1:
						case CharaTree.SEME_2:
							mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
							break;
						case CharaTree.UKE_1:
						case CharaTree.UKE_2:
							mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
							break;
						case CharaTree.YUJO:
							mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
							break;
						default:
							mReleaseType.enabled = false;
							break;
					}
				}
				else
				{
					mReleaseType.enabled = false;
				}
			}

			// The voice button shows only when the card has a voice and the user's character
			// record allows voice; pressing it stops any voice already playing first.
			if (cd.voice != string.Empty)
			{
				var character = UserData.instance.GetCharacterByCharacterId(cd.characterId);
				this.mButtonVoice.gameObject.SetActive(character.voice);
				this.mButtonVoice.onClick.AddListener(() =>
				{
					SoundManager.StopVoice();
					StartCoroutine(coPlayVoice(cd.voice));
				});
			}
			else
			{
				this.mButtonVoice.gameObject.SetActive(false);
			}
			
			// DOTween reads the start value when the tween begins playing, not when it is created,
			// so setting the scale to zero on the next line makes the base grow from zero to full
			// size over 0.2 seconds.
			this.mBase.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			this.mBase.localScale = Vector3.zero;
		}

		/// <summary>
		/// Downloads the voice bundle first and plays the voice in the callback, so a press may
		/// wait on the download.
		/// </summary>
		private IEnumerator coPlayVoice(string voice)
		{
			
			yield return StartCoroutine(AssetBundleManger.instance.coAssetBundleDownload(voice,
				() =>
				{
					SoundManager.instance.playVoiceByAssetBundlep(voice);
				}));
		}

		/// <summary>
		/// ダイアログを閉じる
		/// </summary>
		public void CloseDialog()
		{
			SoundManager.instance.playSe(SE.CANCEL);
			// The object is destroyed only when the shrink finishes, so the dialog stays on screen
			// for 0.2 seconds after the close press.
			this.mBase.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() => {
				Destroy(this.gameObject);
			});
		}

		/// <summary>
		/// カードズーム表示
		/// </summary>
		public void SetCardZoom()
		{
			SoundManager.instance.playSe(SE.ENTER);
			// The zoom dialog goes under DialogBase, apart from this dialog, and shows the card
			// and evolution stored by SetCardDetail.
			var dialog = Utility.Instantiate(this.mCardZoom, ScreenManager.instance.DialogBase, true);
			var imageCard = dialog.transform.Find("ImageCard").gameObject;
			var image = Utility.Instantiate(this.imageBase, imageCard.transform, true);
			image.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(this.ZoomData, imageCard, this.baseevolution);
			image.GetComponent<ImageBaseCard>().SetImageBaseScale(imageCard.gameObject);
		}
	}
}
