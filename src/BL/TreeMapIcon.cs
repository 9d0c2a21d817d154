/*
 * Draws one cell of a growth tree map. SetIcon takes a node's data and unlock state and shows its
 * level or limit-break requirement. It then sets clickability and the mask from the state, and
 * picks the sprite, label, outline colour and an optional summary text from the node's type.
 * SetInfo stores the same data without touching the view. Setup wires the tap so that it passes
 * the stored node to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using BL.MD;
using System;
using System.Collections.Generic;
namespace BL
{
	public class TreeMapIcon : MonoBehaviour {
    /// <summary>
    /// アイコンの状態
    /// </summary>
    public enum IconState
    {
      START,///< 開始
      END,///< 終了
      POSSIBLE,///< 操作可能
      IMPOSSIBLE,///< 操作不可
      NO_LV,///< レベル条件
      NO_REBITH,///< 限界突破条件
      NO_PARENT,///< 親条件
      NO_SEME,///< 攻進化条件
      NO_UKE,///< 受進化条件
      NO_ITEM,///< アイテム不足
      NO_MONEY,///< 魔力不足
    }

    /// <summary>
    /// Node kinds that SetIcon switches on; LEADERSKILL has no case there, so such a cell keeps
    /// whatever sprite and texts it already had.
    /// </summary>
    public enum IconType
    {
      HP,///< 体力
      ATK,///< 攻撃力
      DEF,///< 防御力
      LEADERSKILL,///< リーダースキル
      SKILL,///< スキル
      ADVENTURE,///< アドベンチャー
      START,///< 開始点
      UKE,///< 受進化
      SEME,///< 攻進化
      FRIEND,///< 友情進化
      UKE_ADVENTURE,///< 受進化アドベンチャー
      SEME_ADVENTURE,///< 攻進化アドベンチャー
      FRIEND_ADVENTURE,///< 友情進化アドベンチャー
    }

		[SerializeField]
    private Text mTextRequireLevel; // 必要レベルテキスト

    /// <summary>
    /// 必要レベルノード
    /// </summary>
    [SerializeField]
    private GameObject mRequireLevel;

    /// <summary>
    /// 必要限界突破数（リスト化）
    /// </summary>
    [SerializeField]
    private List<GameObject> mListLimitBreak;

    /// <summary>
    /// 必要限界突破数
    /// </summary>
    [SerializeField]
    private GameObject mRequireLimitBreak;

		/// <summary>
    /// パラメータテキスト
    /// </summary>
    [SerializeField]
    private Text mParameterText;

		/// <summary>
    /// アイコン画像
    /// </summary>
    [SerializeField]
    private Image mIconImage;

    /// <summary>
    /// 小アイコン画像
    /// </summary>
    [SerializeField]
    private Image mIconMiniImage;

    /// <summary>
    /// アイコンボタン
    /// </summary>
    [SerializeField]
    private Button mIconButton;

    /// <summary>
    /// アイコンのアニメーション
    /// </summary>
    [SerializeField]
    private Animator mIconAnimator;

    /// <summary>
    /// マスク
    /// </summary>
    [SerializeField]
    private GameObject mMask;

    /// <summary>
    /// 出現させる時の間隔
    /// </summary>
    private float second = 0.02f;

    /// <summary>
    /// アルファ値の間隔
    /// </summary>
    private float secondAlpha = 0.01f;

    /// <summary>
    /// マスクの最大値
    /// </summary>
    private float maxMask = 0.5f;

    /// <summary>
    /// Node last passed to SetInfo or SetIcon; the Setup listener reads it at tap time, so a later
    /// SetInfo changes what the callback receives.
    /// </summary>
    public TreeData treeData;

    /// <summary>
    /// State last passed to SetInfo or SetIcon; only SetIcon applies it to the view.
    /// </summary>
    public IconState iconState;

    /// <summary>
    /// 情報をセット
    /// </summary>
    public void SetInfo(TreeData _treeData, IconState _iconState)
    {
      // Records the node and state only; unlike SetIcon, it changes no visible element.
      treeData = _treeData;
      iconState = _iconState;
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void SetIcon(TreeData _treeData, IconState _iconState, Text _textUpState = null)
    {
      treeData = _treeData;
      iconState = _iconState;
			// Level takes priority over limit break: a node with both shows only the level badge,
			// and this branch leaves the limit-break node untouched.
			if(treeData.lv > 0){
        mRequireLevel.SetActive(treeData.lv > 0);
				mTextRequireLevel.text = string.Format("{0}", treeData.lv);
      }
      else if(treeData.rebith > 0){
        mRequireLimitBreak.gameObject.SetActive(treeData.rebith > 0);
        // Shows one pip per required limit break; for example, rebith 2 activates entries 0 and 1
        // and hides 2 and 3, so mListLimitBreak needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
          mListLimitBreak[i].SetActive(i < treeData.rebith);
        }
      }else{
				mRequireLimitBreak.SetActive(false);
				mRequireLevel.SetActive(false);
			}

      // raycastTarget decides whether the icon image receives taps. It is off for START, END and
      // IMPOSSIBLE and on for POSSIBLE and every NO_ state, so locked cells can still be tapped.
      // The mask is off only for START and END.
      switch(iconState){
        case IconState.START:
          mIconImage.raycastTarget = false;
          mMask.SetActive(false);
          break;
        case IconState.END:
          mIconImage.raycastTarget = false;
          mMask.SetActive(false);
          break;
        case IconState.POSSIBLE:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          // Only POSSIBLE switches the button to animator-driven transitions; no branch here
          // switches it back, so a cell set up again with another state keeps the animation.
          ChangeTransition();
          break;
        case IconState.IMPOSSIBLE:
          mIconImage.raycastTarget = false;
          mMask.SetActive(true);
          break;
        case IconState.NO_LV:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_REBITH:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_PARENT:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_SEME:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_UKE:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_MONEY:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        case IconState.NO_ITEM:
          mIconImage.raycastTarget = true;
          mMask.SetActive(true);
          break;
        default:
          break;
      }

      // The sprite is chosen by type; END takes the _02 variant and every other state the _01 one.
      // Stat types show "+value" on the cell, adventure kinds show treeData.info, and evolution
      // kinds show a fixed label.
      switch(treeData.type){
        case IconType.HP:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_hp_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_hp_01");
          mParameterText.text = string.Format("+{0}", treeData.value);
          // The summary text is optional; when given, it gets a labelled form of the same value,
          // for example value 30 gives "+30" on the cell and "体力+30" here.
          if(_textUpState != null){
            _textUpState.text = string.Format("体力+{0}", treeData.value);
          }
          // Each kind sets its own outline colour; an evolution kind and its adventure variant
          // share one.
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#23795a");
          break;
        case IconType.ATK:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_attack_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_attack_01");
          mParameterText.text = string.Format("+{0}", treeData.value);
          if(_textUpState != null){
            _textUpState.text = string.Format("攻撃+{0}", treeData.value);
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#a81313");
          break;
        case IconType.DEF:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_defence_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_defence_01");
          mParameterText.text = string.Format("+{0}", treeData.value);
          if(_textUpState != null){
            _textUpState.text = string.Format("防御+{0}", treeData.value);
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#1e6db0");
          break;
        case IconType.SKILL:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_skill_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_skill_01");
          mParameterText.text = string.Format("+{0}", treeData.value);
          if(_textUpState != null){
            _textUpState.text = string.Format("スキルLv+{0}", treeData.value);
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#957215");
          break;
        case IconType.ADVENTURE:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_scenario_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_scenario_01");
          mParameterText.text = treeData.info;
          if(_textUpState != null){
            _textUpState.text = treeData.info;
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#fe00b9");
          break;
        // The start node only swaps its sprite; parameter text and summary are left as they were.
        case IconType.START:
          mIconImage.sprite = Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_start");
          break;
        case IconType.UKE:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_neko_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_neko_01");
          mParameterText.text = string.Format("開受進化");
          if(_textUpState != null){
            _textUpState.text = string.Format("開受進化");
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#007BA3");
          break;
        case IconType.SEME:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_tachi_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_tachi_01");
          mParameterText.text = string.Format("開攻進化");
          if(_textUpState != null){
            _textUpState.text = string.Format("開攻進化");
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#a60783");
          break;
        // UKE_ADVENTURE reuses the UKE sprites and colour but labels the cell with treeData.info.
        case IconType.UKE_ADVENTURE:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_neko_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_neko_01");
          mParameterText.text = treeData.info;
          if(_textUpState != null){
            _textUpState.text = treeData.info;
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#007BA3");
          break;
        case IconType.SEME_ADVENTURE:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_tachi_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_tachi_01");
          mParameterText.text = treeData.info;
          if(_textUpState != null){
            _textUpState.text = treeData.info;
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#a60783");
          break;
        case IconType.FRIEND:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_yujo_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_yujo_01");
          mParameterText.text = string.Format("友情進化");
          if(_textUpState != null){
            _textUpState.text = string.Format("友情進化");
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#A62B07");
          break;
        case IconType.FRIEND_ADVENTURE:
          mIconImage.sprite = (iconState == IconState.END) ? Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_yujo_scenario_02") : Utility.GetSprite("Textures/Tree", "reinforce_tree_cell_yujo_scenario_01");
          mParameterText.text = treeData.info;
          if(_textUpState != null){
            _textUpState.text = treeData.info;
          }
          mParameterText.GetComponent<Outline>().effectColor = Utility.GetRgbColor("#A62B07");
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// ボタンの遷移をアニメーションに切り替え
    /// </summary>
    void ChangeTransition()
    { 
      // In Animation mode the Button drives triggers on its Animator instead of tinting colours,
      // which is why the Animator is enabled as well.
      mIconButton.transition = Selectable.Transition.Animation;
      mIconAnimator.enabled = true;
    }

		/// <summary>
		/// アイコン押したらダイアログを出す
		/// </summary>
		/// <param name="action">Action.</param>
		public void Setup(Action<TreeData> action)
		{
      
      // Clearing first means a second Setup call replaces the callback instead of adding another
      // one.
      mIconButton.onClick.RemoveAllListeners();
			mIconButton.onClick.AddListener(() =>
			{
        // UserData.IsDialog acts as a shared lock: the first tap sets it and calls the callback,
        // and further taps passing through this check do nothing until something clears it.
        if(!UserData.instance.IsDialog)
        {
          UserData.instance.IsDialog = true;
				  action(treeData);
        }
			});
		}
	}
}
