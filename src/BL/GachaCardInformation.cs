/*
 * Fills one card's stat texts from a user card and its master card, switches between two layouts
 * when a broadcast message arrives, toggles a lock marker, and opens the detail screen for a card
 * chosen by object name. Start registers ChangeView under "CardInformation_ChangeView", and that
 * message's Data must be a string naming a CharaViewType member. SetInformation(UserCard) looks up
 * the master card and passes both records to the two-argument overload. Detail passes the chosen
 * id on through PlayerPrefs rather than as an argument.
 */
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;
using DG.Tweening;
using BL.MD;
using com.ootii.Timing;

namespace BL
{
    /// <summary>
    /// キャラクター性能表示部分のクラス
    /// </summary>
    public class GachaCardInformation : MonoBehaviour
    {
        /// <summary>性能表示切り替え1</summary>
        [SerializeField]
        private GameObject mType1;

        /// <summary>性能表示切り替え2</summary>
        [SerializeField]
        private GameObject mType2;

        /// <summary>性能表示切り替えアイテム</summary>
        [SerializeField]
        private GameObject mType_Item;

        /// <summary>レベル表示テキスト</summary>
        [SerializeField]
        private Text mTextLv;

        /// <summary>レアリティ表示テキスト</summary>
        [SerializeField]
        private Text mTextRare;

        /// <summary>HP表示テキスト項目</summary>
        [SerializeField]
        private Text mTextHP;

        /// <summary>攻撃力表示テキスト項目</summary>
        [SerializeField]
        private Text mTextAtk;

        /// <summary>防御力表示テキスト項目</summary>
        [SerializeField]
        private Text mTextDef;

        /// <summary>キャラクター名前表示テキスト項目</summary>
        [SerializeField]
        private Text mTextCharName;

        /// <summary>アイテム名前表示テキスト項目</summary>
        [SerializeField]
        private Text mTextItemName;

        /// <summary>アイテム個数表示テキスト項目</summary>
        [SerializeField]
        private Text mTextItemCount;

        /// <summary>育成進行テキスト表示項目</summary>
        [SerializeField]
        private Text mTextTree;

        /// <summary>限界突破表示の項目</summary>
        [SerializeField]
        private Text mTextLimitBreak;

        /// <summary>演出中ロック表示項目</summary>
        [SerializeField]
        private Text mLock;

        [SerializeField]
        private Text mMutation;

        /// <summary>デッキで選択</summary>
        [SerializeField]
        private GameObject mChoosing;

        /// <summary>fairy解禁</summary>
        [SerializeField]
        private GameObject mCharaExceed;

        /// <summary>デッキに入れた時の表示項目</summary>
        [SerializeField]
        private GameObject mDeckIn;

        /// <summary>デッキで選択</summary>
        public GameObject Choosing
        {
            get { return mChoosing; }
        }

        /// <summary>デッキに入れた時の表示項目</summary>
        public GameObject DeckIn
        {
            get { return mDeckIn; }
        }

        /// <summary>
        /// The listener exists only from Start on, so a view-change message dispatched before this
        /// component's first frame does not reach it.
        /// </summary>
        private void Start()
        {
            MessageDispatcher.AddListener("CardInformation_ChangeView", ChangeView);
        }

        /// <summary>
        ///キャラクター性能項目に値を反映するメソッド
        /// </summary>
        public void SetInformation(MD.GachaResult.CardInfo data)
        {
        }

        /// <summary>
        /// Level and limit-break count come from the user card, while rarity, HP, ATK, DEF and name
        /// come from the master card's default values, so these stats do not grow with level.
        /// </summary>
        public void SetInformation(UserCard uc, Card cd)
        {
            this.mTextLv.text = string.Format("Lv:{0}", uc.level);

            this.mTextRare.text = string.Format("★{0}", cd.rarity);
            this.mTextHP.text = string.Format("HP:{0}", cd.defaultHp);
            this.mTextAtk.text = string.Format("ATK:{0}", cd.defaultAtk);
            this.mTextDef.text = string.Format("DEF:{0}", cd.defaultDef);
            this.mTextCharName.text = cd.name;

            // The progress value is scaled to a percentage, e.g. 0.35 becomes "育成:35%", and is
            // formatted without rounding.
            this.mTextTree.text = string.Format("育成:{0}%", uc.GetTreeProgress() * 100);
            // The master card builds the limit-break text from its own rarity and the user card's
            // rebirth count.
            this.mTextLimitBreak.text = string.Format("限突:{0}", cd.GetLimitBreakString(cd.rarity, uc.rebirthCount));
        }

        public void SetInformation(UserCard uc)
        {
            // Whatever GetCardById returns for this cardId is passed straight on without a check.
            var card = Singleton<MasterData>.instance.GetCardById(uc.cardId);

            SetInformation(uc, card);
        }

        /// <summary>
        /// キャラクター性能項目のView類を切り替えるメソッド
        /// </summary>
        /// <param name="rMessage"></param>
        private void ChangeView(IMessage rMessage)
        {
            // Enum.Parse throws if the string is not a member name, and the cast throws if Data is
            // not a string, so senders must pass a name such as "Type1".
            var viewType = (QuestDeckSelect.CharaViewType)System.Enum.Parse(typeof(QuestDeckSelect.CharaViewType), (string)rMessage.Data);
            switch (viewType)
            {
                // Each layout is shown while the other is hidden, and the null checks let either
                // object be left unassigned in the inspector.
                case QuestDeckSelect.CharaViewType.Type1:
                    if (this.mType1 != null)
                    {
                        this.mType1.SetActive(true);
                    }
                    if (this.mType2 != null)
                    {
                        this.mType2.SetActive(false);
                    }
                    break;
                case QuestDeckSelect.CharaViewType.Type2:
                    if (this.mType1 != null)
                    {
                        this.mType1.SetActive(false);
                    }
                    if (this.mType2 != null)
                    {
                        this.mType2.SetActive(true);
                    }
                    break;
                // Any other view type leaves both layouts as they are.
                default:
                    break;
            }
        }

        /// <summary>
        /// 演出中ロック項目の変更メソッド
        /// </summary>
        public void ChangeLock()
        {
            // Flips between empty text and "鍵"; any starting text other than empty counts as
            // locked, so the first call clears it.
            this.mLock.text = this.mLock.text == string.Empty ? "鍵" : string.Empty;
        }

        /// <summary>
        /// キャラクター情報詳細の確認画面を開くメソッド
        /// </summary>
        /// <param name="go"></param>
        public void Detail(GameObject go)
        {
            int selectId = 0;
            // The object's name must be a plain integer, e.g. "1023" selects card 1023; any other
            // name returns without changing screens.
            if (!int.TryParse(go.name, out selectId)) return;
            Debug.Log("id:" + selectId);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.GachaDetail);
            // The id is stored under Define.PLAYERPREFS_CARD_DETAIL_ID, which is the only way it
            // leaves this method.
            PlayerPrefs.SetInt(Define.PLAYERPREFS_CARD_DETAIL_ID, selectId);
        }


    }
}
