/*
 * Wraps one Spine skeleton for a party slot, which the battle screen re-skins for each attacker
 * and fades through the SkeletonAnimation property.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using DG.Tweening;

namespace BL
{
	/// <summary>
	/// レイドバトル仲間のキャラクター.
	/// </summary>
	public class QuestRaidCharacter : MonoBehaviour
	{
		// キャラスキン
		[SerializeField] private SkeletonAnimation skeletonAnimation = null;

		/// <summary>
		/// スケルトンアニメション.
		/// </summary>
		public SkeletonAnimation SkeletonAnimation
		{
			get
			{
				return skeletonAnimation;
			}
		}

		/// <summary>
		/// キャラクターのスキン処理
		/// </summary>
		/// <param name="characterId">Character identifier.</param>
		public void SetSpine(int characterId, bool isMutation)
		{
			if (skeletonAnimation != null)
			{
				// Swaps in the new asset, clears its cached data and reinitialises with overwrite
				// so a reused slot shows the new character; without a skeleton the call does
				// nothing.
				skeletonAnimation.skeletonDataAsset = Utility.GetPlayerSpineSkeletonDataAsset(characterId, isMutation);
				skeletonAnimation.skeletonDataAsset.Clear();
				skeletonAnimation.Initialize(true);
			}
		}

	}
}
