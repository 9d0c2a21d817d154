/*
 * Raid boss that reuses the base skeleton for its Spine model and adds an HP gauge made of a
 * Slider and a fill Image whose colour follows the ratio. The battle screen sets the gauge
 * instantly when it loads enemy data and animates it for the final hit.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using DG.Tweening;

namespace BL
{
	/// <summary>
	/// レイドバトル敵のメインクラス.
	/// </summary>
	public class QuestRaidEnemy : QuestRaidCharacter
	{
		/// <summary>
		/// HP表示イメージ
		/// </summary>
		[SerializeField] private Image mHpImage = null;
		/// <summary>
		/// HPスライダー
		/// </summary>
		[SerializeField] private Slider mHpSlider = null;

		/// <summary>
		/// HP設定
		/// </summary>
		/// <param name="hp">Hp.</param>
		/// <param name="maxHp">Max hp.</param>
		public void SetHpGage(int hp, int maxHp, bool isAnimeSkip = true)
		{
			// Negative hp is treated as 0.
			if (hp < 0)
			{
				hp = 0;
			}
			if (mHpImage != null && mHpSlider != null)
			{
				if (isAnimeSkip)
				{
					// The fill is hp / maxHp; for example, 300 / 1000 gives 0.3.
					mHpSlider.value = (float)hp / (float)maxHp;
				}
				else
				{
					// Animates the fill over 0.5 s and hides the slider at the end when the target
					// hp is 0.
					DOTween.To(() => mHpSlider.value, value => mHpSlider.value = value, (float)hp / (float)maxHp, 0.5f).OnComplete(() =>
						{
							//戦闘完了まで来ていれば消す
							if (hp == 0)
								mHpSlider.gameObject.SetActive(false);
						}
					);
				}
				// At 0.5 and above the first colour is used, from 0.25 the second, and below that
				// the third; a fill of 0.3 gets the middle colour.
				mHpImage.color = (mHpSlider.value >= 0.5f) ? Utility.GetRgbColor("#00FF37") : (mHpSlider.value >= 0.25f) ? Utility.GetRgbColor("#fddf37") : Utility.GetRgbColor("#ff002a");
			}
		}

		/// <summary>
		/// HP表示制御
		/// </summary>
		/// <param name="active">If set to <c>true</c> active.</param>
		public void ViewHpGage(bool active)
		{
			mHpSlider.gameObject.SetActive(active);
		}


		/// <summary>
		/// 敵の設定
		/// </summary>
		/// <param name="wave">Wave.</param>
		public void SetEnemySpine(Wave wave)
		{
			if (SkeletonAnimation != null)
			{
				SkeletonAnimation.skeletonDataAsset = Utility.GetEnemySpineSkeletonDataAsset(wave);
				SkeletonAnimation.skeletonDataAsset.Clear();
				SkeletonAnimation.Initialize(true);
				// After reinitialising, track 0 loops the "wait" animation.
				SkeletonAnimation.state.SetAnimation(0,"wait",true);
			}
		}
	}
}
