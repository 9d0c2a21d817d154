using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;
using DG.Tweening;
using com.ootii.Messages;
using System.Linq;

namespace BL
{
    /// <summary>
    /// ガチャでもらったカードの詳細画面に使用するクラス
    /// 所持カードの詳細画面に使用するクラス
    /// </summary>
    public class GachaDetail : ScreenBase
    {
        [SerializeField]
        private Image baseImage; //this.GetComponent<Image>

        [SerializeField]
        private Image mImageCharacter;      //立ち絵

        [SerializeField]
        private List<GameObject> mListRare;  //このキャラのレア度
        [SerializeField]
        private Text mTextName;              //This mTextCardName

        [SerializeField]
        private Text mTextCharacterName;     //名前

        [SerializeField]
        private Text mTextBattleSkill;       //スキル名とLv
        [SerializeField]
        private Text mTextBattleSkillExplain;//説明文

        [SerializeField]
        private Text mTextLeaderSkill;        //パッシブ

        [SerializeField]
        private Text mTextLeaderSkillExplain; //説明文

        [SerializeField]
        private Text mTextLv;                 //Lv 10

        [SerializeField]
        private Slider mSliderLv;           //このキャラのExp

        [SerializeField]
        private Text mTextExp;               //LvUpまで

        [SerializeField]
        private Text mTextHP;                //HPと数値

        [SerializeField]
        private Text mTextAtk;               //ATK

        [SerializeField]
        private Text mTextDef;               //DEF

        [SerializeField]
        private Text mTextTree;              //育成

        [SerializeField]
        private Slider mSliderTree;          //育成バー             
        [SerializeField]
        private List<GameObject> mListLimitBreak;  //限界突破回数
        [SerializeField]
        private Button mButtonVoice;         //mButtonVoice

        [SerializeField]
        private GameObject mCardZoom;

        /// <summary>キャラクターのタイプ</summary>
        [SerializeField]
        private Image mTypeIcon;

        /// <summary>キャラクターのタイプリスト</summary>
        [SerializeField]
        private List<Sprite> mTypeIconList;

        #region 変更確認中

        private string card_name;

        //限界突破ボタンの付与　copy ソースから
        [SerializeField]
        private GameObject limitbreak;

        [SerializeField]
        private Button rebitrhButton;

        //レベル制限
        private const int LvRestriction = 3;
        #endregion

        private UserCard uc_data;

        /// <summary>
        /// GachaDetail起動時の処理
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            this.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
            yield break;
        }

        public void SetCardDetail(UserCard uc)
        {
#if UNITY_EDITOR
            Debug.Log("uc.id:" + uc.userCardId);
            Debug.Log("uc.cardId:" + uc.cardId);
#endif
            var cd = Singleton<MasterData>.instance.GetCardById(uc.cardId);
            var skill = Singleton<MasterData>.instance.GetSkillById(cd.skillId);
            var leaderSkill = Singleton<MasterData>.instance.GetLeaderSkillById(cd.leaderSkillId);
            this.uc_data = uc;

            //カード画像読み込み（AssetBundleから）
            var sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(cd.l_normal);
            if (sprite != null)
            {
                this.mImageCharacter.sprite = sprite;
            }
            this.card_name = cd.l_normal;

            base.StartCoroutine(ViewRarityButton(uc));

            //カード名の反映
            this.mTextName.text = string.Format("{0}", cd.name);

            //キャラクター名の反映
            this.mTextCharacterName.text = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId).GetFullName();

            //レベルの反映
            this.mTextLv.text = string.Format(@"<size=27>{0}</size>/ {1}", uc.GetLevel(), uc.GetMaxLevel());

            //hpの反映
            this.mTextHP.text = string.Format("{0}", uc.GetHp());

            //攻撃力の反映
            this.mTextAtk.text = string.Format("{0}", uc.GetAtk());

            //防御力をセット
            this.mTextDef.text = string.Format("{0}", uc.GetDef());

            //進行度をセット
            this.mTextTree.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100));
            this.mSliderTree.value = (float)uc.GetTreeProgress();

            //リーダースキルをセット
            this.mTextLeaderSkill.text = string.Format("{0}", leaderSkill.name);
            this.mTextLeaderSkillExplain.text = string.Format("{0}", leaderSkill.flavor);

            //名前とレベルの反映
            this.mTextBattleSkill.text = string.Format("{0} Lv{1}", skill.name, uc.skillLevel);
            this.mTextBattleSkillExplain.text = string.Format("{0}", skill.flavor);

            //EXPとレベルゲージをセット
            var md = Singleton<MasterData>.instance;
            var expNow = md.GetCardExpByLevel(uc.level, uc.GetRarity());
            var expNext = md.GetCardExpByLevel(uc.level + 1, uc.GetRarity());
            var expNeed = expNext - uc.exp;
            if (expNeed < 0)
            {
                expNeed = 0;
            }
            this.mTextExp.text = string.Format("{0}", expNeed);
            this.mSliderLv.value = (float)(uc.exp - expNow) / (float)(expNext - expNow);

            if (this.mTypeIcon != null)
            {
                this.mTypeIcon.sprite = this.mTypeIconList[(int)cd.attribute - 1];
            }

            //マスターのレアリティをセット

            for (int i = 0; i < 4; i++)
            {
                mListRare[i].SetActive(i < cd.rarity);
            }

            //限界突破回数をセット
            for (int i = 0; i < 4; i++)
            {
                mListLimitBreak[i].SetActive(i < uc.rebirthCount);
            }

            //ボイスボタンの付与追加1
            if (cd.voice != string.Empty)
            {
                mButtonVoice.onClick.AddListener(() =>
                {
                });
            }
            else
            {
                mButtonVoice.gameObject.SetActive(false);
            }

            //移動時の演出
            var rt = this.baseImage.GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;

        }

        private IEnumerator ViewRarityButton(UserCard uc)
        {
            //レアリティ3以下なら限界突破ボタンを非表示にする
            if (uc.GetRarity() <= 3)
            {
                rebitrhButton.gameObject.SetActive(false);
                yield break;
            }
            //-----限界突破用のウィンドウを表示する

            if (!Check(uc))
            {
                rebitrhButton.GetComponent<Button>().interactable = false;
                yield break;
            }
            //ここで現在の保持カードを参照にPoolCardの情報を取ってくる。
            yield return base.StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPoolCard(uc.cardId));
            if (Singleton<OtherData>.instance.poolcards.Count < 1)
            {
                rebitrhButton.GetComponent<Button>().interactable = false;
                yield break;
            }
            rebitrhButton.onClick.AddListener(() =>
            {
                GameObject go = Instantiate(limitbreak);
                go.GetComponent<LimitBreakDialog>().Setup(uc);
                go.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform.transform, false);
            });
            yield return null;
        }

        private bool Check(UserCard uc)
        {
            var cardIdEqId = new List<UserCard>();
            var userCards = Singleton<UserData>.instance.userCards;
            for (var i = 0; i < userCards.Count; i++)
            {
                if (userCards[i].cardId == uc.cardId)
                {
                    cardIdEqId.Add(userCards[i]);
                }
            }

            var boolcheck = false;

            //----限界突破回数が上限未満のカードがあれば
            for (var i = 0; i < cardIdEqId.Count; i++)
            {
                if (cardIdEqId[i].rebirthCount < 4)
                {
                    boolcheck = true;
                }
            }

            return boolcheck;
        }

        /// <summary>
        /// このメソッドは、カードの詳細画面を閉じます
        /// </summary>
        public void CloseDialog()
        {
            RectTransform rect = this.GetComponent<RectTransform>();
            rect.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                Destroy(this.gameObject);
            });
        }

        /// <summary>
        /// キャラ画像（立ち絵）のズーム画面を表示する
        /// </summary>
        public void SetCardZoom()
        {
            //instantiateしてSetSpriteしたのと同じことしてる
            CardZoom go = Utility.Instantiate(mCardZoom, SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, true, string.Empty).GetComponent<CardZoom>();
            go.SetSprite(this.uc_data);
        }
    }
}
