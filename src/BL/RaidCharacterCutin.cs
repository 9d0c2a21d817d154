/*
 * Cut-in panel showing five character images, their damage numbers and the sum of all five.
 * SetImage and SetDamage take arguments in the same slot order, and the battle screen calls both,
 * passing its newest entry as slot 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class RaidCharacterCutin : MonoBehaviour
	{
		[SerializeField] private Image mImagePnael1 = null;
		[SerializeField] private Image mImagePnael2 = null;
		[SerializeField] private Image mImagePnael3 = null;
		[SerializeField] private Image mImagePnael4 = null;
		[SerializeField] private Image mImagePnael5 = null;

		[SerializeField] private TextDamageNumber mTextDamageNumber1 = null;
		[SerializeField] private TextDamageNumber mTextDamageNumber2 = null;
		[SerializeField] private TextDamageNumber mTextDamageNumber3 = null;
		[SerializeField] private TextDamageNumber mTextDamageNumber4 = null;
		[SerializeField] private TextDamageNumber mTextDamageNumber5 = null;
		[SerializeField] private TextDamageNumber mTextDamageNumberTotal = null;


		/// <summary>
		/// セットイメージ
		/// </summary>
		/// <param name="characterId1">Character id1.</param>
		/// <param name="characterId2">Character id2.</param>
		/// <param name="characterId3">Character id3.</param>
		/// <param name="characterId4">Character id4.</param>
		/// <param name="characterId5">Character id5.</param>
		public void SetImage(int characterId1, bool isMutation1, int characterId2, bool isMutation2, int characterId3, bool isMutation3, int characterId4, bool isMutation4, int characterId5, bool isMutation5)
		{
			// A mutated character gets its STAGE_DELAY_SKILL cut-in sprite; the others get
			// STAGE_ATTACK_SKILL.
			mImagePnael1.sprite = Utility.AssetBundle.GetSpriteCutin(characterId1, isMutation1 ? Utility.CutinType.STAGE_DELAY_SKILL : Utility.CutinType.STAGE_ATTACK_SKILL);
			mImagePnael2.sprite = Utility.AssetBundle.GetSpriteCutin(characterId2, isMutation2 ? Utility.CutinType.STAGE_DELAY_SKILL : Utility.CutinType.STAGE_ATTACK_SKILL);
			mImagePnael3.sprite = Utility.AssetBundle.GetSpriteCutin(characterId3, isMutation3 ? Utility.CutinType.STAGE_DELAY_SKILL : Utility.CutinType.STAGE_ATTACK_SKILL);
			mImagePnael4.sprite = Utility.AssetBundle.GetSpriteCutin(characterId4, isMutation4 ? Utility.CutinType.STAGE_DELAY_SKILL : Utility.CutinType.STAGE_ATTACK_SKILL);
			mImagePnael5.sprite = Utility.AssetBundle.GetSpriteCutin(characterId5, isMutation5 ? Utility.CutinType.STAGE_DELAY_SKILL : Utility.CutinType.STAGE_ATTACK_SKILL);
		}

		/// <summary>
		/// ダメージを表示させる処理
		/// </summary>
		/// <param name="damage1">Damage1.</param>
		/// <param name="damage2">Damage2.</param>
		/// <param name="damage3">Damage3.</param>
		/// <param name="damage4">Damage4.</param>
		/// <param name="damage5">Damage5.</param>
		public void SetDamage(int damage1, int damage2,  int damage3,  int damage4,  int damage5)
		{
			// Every number uses the CRITICAL style on PLAYER_SIDE with the same two trailing
			// arguments.
			mTextDamageNumber1.SetNumber(damage1, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);
			mTextDamageNumber2.SetNumber(damage2, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);
			mTextDamageNumber3.SetNumber(damage3, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);
			mTextDamageNumber4.SetNumber(damage4, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);
			mTextDamageNumber5.SetNumber(damage5, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);

			// The total is the plain sum of the five, so 100, 200, 300, 400 and 500 show 1500.
			mTextDamageNumberTotal.SetNumber(damage1 + damage2 +damage3+ damage4 + damage5, TextDamageNumber.Type.CRITICAL, BattleSide.PLAYER_SIDE, 5f, 1f);
		}
	}

}
