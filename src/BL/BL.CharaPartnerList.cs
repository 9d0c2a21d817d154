/*
 * Lists the partners linked to the current partner base character, sorted by sensitivity. On start
 * it shows the character's name and standing image and waits for the partner sensitivity API call
 * to finish. It then rebuilds the list, so the PartnerNode items read refreshed user data.
 */
namespace BL
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class CharaPartnerList : ScreenBase
	{
		/// <summary>
		/// キャラ名ラベル
		/// </summary>
		[SerializeField]
		private Text mTextCharaName;

		/// <summary>
		/// キャラPrefab
		/// </summary>
		[SerializeField]
		private GameObject mChara;

		/// <summary>
		/// キャラ一覧親オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject mContents;

		/// <summary>
		/// キャラスプライト
		/// </summary>
		[SerializeField]
		private Image mImageCharacter;

		private int characterId;

		protected override IEnumerator ScreenStart()
		{
			var scenename = "リンクLv";

			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, scenename, () => { ScreenManager.instance.Back(); }); // サイドメニュー設定
			this.characterId = UserData.instance.partnerBaseCharacterId;

			this.mTextCharaName.text = MasterData.instance.GetCharacterById(this.characterId).GetFullName()+"のリンクリスト";

			var character = MasterData.instance.GetCharacterById(this.characterId);
			
			this.mImageCharacter.sprite = Utility.AssetBundle.GetSpriteStand(character.resourceId);

			yield return APIManager.instance.APIGetPartnerSensitivity();

			this.ViewCharacterList();

			yield break;
		}

		/// <summary>
		/// パートナー一覧を表示
		/// </summary>
		private void ViewCharacterList() {
			this.mContents.transform.DestroyChildren();

			// A partner pair can store the character in either slot, so both ids are matched, and
			// the other id is taken as the partner below.
			var userPartnerList = UserData.instance.userPatners.Where(elem => elem.characterId1 == this.characterId || elem.characterId2 == this.characterId).ToList();

			// Highest sensitivity comes first, and ties go to the higher id.
			userPartnerList = userPartnerList.OrderByDescending(elem => elem.sensitivity)
				.ThenByDescending(elem => elem.id)
				.ToList();
			
			foreach(var userPartner in userPartnerList)
			{
				var upcharacterId = (userPartner.characterId1 != this.characterId)?userPartner.characterId1:userPartner.characterId2;

				// Pairs whose other character is marked as a player are left out of the list.
				if(MasterData.instance.GetCharacterById(upcharacterId).isPlayer)
				{
					continue;
				}

				var item = Utility.Instantiate(this.mChara, mContents.transform, true);

				item.GetComponent<PartnerNode>().SetUp(userPartner, upcharacterId);
			}
		}
	}
}
