/*
 * Debug panel that lets a tester build a signed offset for stone, stamina, gold and chip with plus
 * and minus buttons, showing it in that resource's label. An apply button adds the offset to the
 * UserData singleton, clamps the result, then refreshes both headers. The offset is kept after
 * applying, so each further apply press adds it again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	public class DebugMenu : MonoBehaviour {
		
		[SerializeField] public Text					textStone;
		[HideInInspector]
		private int	stoneNum			= 0;
		
		[SerializeField] public Text 					textStamina;
		[HideInInspector]
		private int	staminaNum			= 0;
		
		[SerializeField] public Text 					textBP;
		[HideInInspector]
		private int	BPNum				= 0;
		
		[SerializeField] public Text 					textGold;
		[HideInInspector]
		private int	goldNum				= 0;
		
		[SerializeField] public Text 					textChipPoint;
		[HideInInspector]
		private int	chipPointNum			= 0;
	
	
		public DebugMenu () {
		}
		
		
		// 閉じるボタン
		public void onClickClose () {
			gameObject.SetActive (false);        
		}
		
		// ユーザーデータリセットボタン
		public void onClickResetUserData () {
			// Only UserData is reset; the offsets held by this menu stay as they were.
			Singleton<UserData>.instance.defaultUserData ();
	    }
		
		public void onAddStoneNum() {
			stoneNum += 1;
			textStone.text = stoneNum.ToString();
		}
		public void onSubStoneNum() {
			stoneNum -= 1;
			textStone.text = stoneNum.ToString();
		}
		public void onUpdateStoneNum() {
			// A negative offset can take the stored value below zero, so it is clamped. For
			// example, stone 3 with an offset of -5 gives -2, which becomes 0.
			Singleton<UserData>.instance.stone += stoneNum;
			if( Singleton<UserData>.instance.stone < 0 ) {
				 Singleton<UserData>.instance.stone  = 0;
			}
			
			// Both headers are refreshed so that whichever one is on screen shows the new value.
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderHome().refreshHeader();
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().refreshHeader();
		}
		
		public void onAddStaminaNum() {
			staminaNum += 1;
			textStamina.text = staminaNum.ToString();
		}
		public void onSubStaminaNum() {
			staminaNum -= 1;
			textStamina.text = staminaNum.ToString();
		}
		public void onUpdateStaminaNum() {
			Singleton<UserData>.instance.stamina += staminaNum;
			// Stamina is also capped at maxStamina. For example, with a max of 50, stamina 45 plus
			// 10 gives 55, which becomes 50.
			if( Singleton<UserData>.instance.stamina >= Singleton<UserData>.instance.maxStamina ) {
				 Singleton<UserData>.instance.stamina  = Singleton<UserData>.instance.maxStamina;
			}
			else if( Singleton<UserData>.instance.stamina < 0 ) {
				 Singleton<UserData>.instance.stamina  = 0;
			}
			
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderHome().refreshHeader();
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().refreshHeader();
		}
		
		
		public void onAddGoldtNum() {
			goldNum += 1;
			textGold.text = goldNum.ToString();
		}
		public void onSubGoldNum() {
			goldNum -= 1;
			textGold.text = goldNum.ToString();
		}
		public void onUpdateGoldNum() {
			Singleton<UserData>.instance.gold  += goldNum;
			if( Singleton<UserData>.instance.gold < 0 ) {
				 Singleton<UserData>.instance.gold  = 0;
			}
			
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderHome().refreshHeader();
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().refreshHeader();
		}
		
		public void onAddChipPointNum() {
			chipPointNum += 1;
			textChipPoint.text = chipPointNum.ToString();
		}
		public void onSubChipPointNum() {
			chipPointNum -= 1;
			textChipPoint.text = chipPointNum.ToString();
		}
		public void onUpdateChipPointNum() {
			// The offset goes into UserData's chip field.
			Singleton<UserData>.instance.chip += chipPointNum;
			if( Singleton<UserData>.instance.chip < 0 ) {
				 Singleton<UserData>.instance.chip  = 0;
			}
			
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderHome().refreshHeader();
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().refreshHeader();
		}
	}
}
