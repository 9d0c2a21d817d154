/*
 * Builds the tutorial card choice from the master data's tutorial card list, keeping entries whose
 * item type is CARD. Clicking an entry opens a confirm panel with a large preview. Yes sends the
 * choice to the API, then sets the tutorial step and hands control to the tutorial manager. No
 * closes the panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    /// <summary>
    /// このクラスはチュートリアルガチャ時、キャラを選択する際のOptionsを制御するクラスです。
    /// </summary>
    public class TutorialSelectDialog : MonoBehaviour
    {

        [SerializeField] private Transform mContentCards;           //Template格納親
        [SerializeField] private GameObject mTutorialSelectTemplate;//mTutorialSelectTemplate
        [SerializeField] private GameObject mBaseCard;              //mBaseCard
        [SerializeField] private GameObject mImageBaseCard;         //mImageBaseCard
        [SerializeField] private Button yesButton;                  //yesButton
        [SerializeField] private Button noButton;                   //noButton
        [SerializeField] private GameObject mConfirm;

        /// <summary>
        /// このメソッドはチュートリアルガチャ時、キャラを選択する際のOptionsを設定します。
        /// </summary>
        public void Set()
        {
            // Each call adds a fresh set of entries and another listener on the No button.
            foreach (var tutorialCard in Singleton<MasterData>.instance.tutorialCards)
            {
                if (tutorialCard.item_type == (int)Utility.ItemType.CARD)
                {
                    var go = Utility.Instantiate(mTutorialSelectTemplate, this.mContentCards, true, string.Empty);
                    var script = go.GetComponent<TutorialSelectCard>();

                    //情報の反映
                    script.SetInformation(Singleton<MasterData>.instance.GetCardById(tutorialCard.item_id));

                    // Since C# 5, each foreach iteration gets its own variable, so every entry's
                    // click keeps its own tutorialCard.
                    script.Setup(() =>
                    {
                        Debug.Log("tutorialCard.item_id:" + tutorialCard.item_id);

                        mConfirm.SetActive(true);

                        // Clearing old children first leaves only the latest preview.
                        mBaseCard.transform.DestroyChildren();

                        var go2 = Utility.Instantiate(mImageBaseCard, mBaseCard.transform, true, string.Empty);
                        go2.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(Singleton<MasterData>.instance.GetCardById(tutorialCard.item_id) , mBaseCard, EVOLUTION.NORMAL);
                        go2.GetComponent<ImageBaseCard>().SetImageBaseScale(mBaseCard);

                        // Clearing earlier listeners makes Yes submit only the most recently
                        // clicked card. Without this, one press would submit every card clicked so
                        // far.
                        yesButton.onClick.RemoveAllListeners();
                        yesButton.onClick.AddListener(() =>
                        {
                            SoundManager.instance.playSe(SE.ENTER);
                            // The coroutine runs on this dialog, so destroying the dialog stops
                            // it.
                            StartCoroutine(coTutorialCard(tutorialCard.item_id));
                        });

                    });
                }
            }

            noButton.onClick.AddListener(() => 
            {
                SoundManager.instance.playSe(SE.CANCEL);
                mConfirm.SetActive(false);
            });                
        }

        /// <summary>
        /// このコルーチンはチュートリアルガチャ時、キャラを選択する際のUser情報の変更を行います
        /// </summary>
        /// <param name="m_card_id"></param>
        /// <returns></returns>
        private IEnumerator coTutorialCard(int m_card_id)
        {
            yield return SingletonMonoBehaviour<APIManager>.instance.APIUserTutorialCard(m_card_id);
            // The step changes only after the API coroutine has finished.
            Singleton<UserData>.instance.tutorialStep = (int)TutorialStep.GachaIsOver;           
            SingletonMonoBehaviour<TutorialManager>.instance.Gacha(1);
        }

        /// <summary>
        /// The callback runs before this dialog's object is destroyed.
        /// </summary>
        private void closeAction(System.Action action)
        {
            if (action != null) action();

            Destroy(this.gameObject);
        }

    }
}
