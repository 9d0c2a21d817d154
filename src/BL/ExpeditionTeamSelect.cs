/*
 * Shows one expedition slot. With a progress record it shows the two dispatched cards' small
 * images, the stage name and a live countdown to return_time; with null it shows the empty state.
 * Select reports this slot's number. Return asks for confirmation before passing the progress to
 * returnAction, and the countdown passes it as well when time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BL.MD;

namespace BL{
public class ExpeditionTeamSelect : MonoBehaviour {

    [SerializeField]
    private Image imageChara1;

    [SerializeField]
    private Image imageChara2;

    [SerializeField]
    private Text textStage;

    [SerializeField]
    private Text textTime;

    [SerializeField]
    private GameObject mSelected;

    [SerializeField]
    private GameObject mNotSelect;

    int number;

    private UserExpeditionProgress userExpeditionProgress;
    private System.Action<UserExpeditionProgress> returnAction;
    private System.Action<int> selectAction;

    public void SetUp(UserExpeditionProgress _userExpeditionProgress , int _number , System.Action<UserExpeditionProgress> _returnAction , System.Action<int> _selectAction)
    {
        userExpeditionProgress = _userExpeditionProgress;

        number = _number;

        // Null callbacks keep any set by an earlier SetUp call instead of clearing them.
        if (_returnAction != null)
            returnAction = _returnAction;

        if (_selectAction != null)
            selectAction = _selectAction;
        // A null progress record means the slot is empty; card images, stage name and countdown
        // are left untouched.
        bool m = userExpeditionProgress != null;
        mSelected.SetActive(m);
        mNotSelect.SetActive(!m);
        
        if (m)
        {
            UserCard uc1 = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial1);
            UserCard uc2 = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial2);

            imageChara1.sprite = Utility.AssetBundle.GetSprite(uc1.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL , uc1.evolution);
            imageChara2.sprite = Utility.AssetBundle.GetSprite(uc2.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL , uc2.evolution);

            textStage.text = string.Format("{0}", Singleton<MasterData>.instance.GetExpeditionStageById(userExpeditionProgress.m_expedition_stage_id).name);

            StartCoroutine(coTime());
        }
    }

    public void OnClickSelect()
    {
        // Without a select callback a click gives no sound and no action.
        if (selectAction != null)
        {
            SoundManager.instance.playSe(SE.ENTER);
            selectAction(number);
        }
    }

    public void OnClickReturn()
    {
        // Confirmation dialog; only the confirm button triggers returnAction, and cancel does
        // nothing.
        IXVEBEXManager.instance.CreateYesNoDialog("途中帰還", "途中帰還をすると獲得報酬がもらえません。\nよろしいですか？", "帰還させる",
            () =>
            {
                if (returnAction != null)
                    returnAction(userExpeditionProgress);
            }, "キャンセル", () => { });
    }

    /// <summary>
    /// Refreshes the countdown every 0.1 seconds against server time and fires returnAction once
    /// when it expires.
    /// </summary>
    private IEnumerator coTime()
    {
        while (true)
        {
            System.TimeSpan ts0 = userExpeditionProgress.return_time - Utility.ServerTime.Now;
            // The cast truncates toward zero, so -0.9 seconds still counts as 0; the return fires
            // only once a full second has passed.
            if ((int)ts0.TotalSeconds < 0)
            {
                if (returnAction != null)
                    returnAction(userExpeditionProgress);

                break;
            }
            // Rebuilt from whole seconds to drop the fraction, e.g. 3725.6 seconds shows as
            // "01:02:05".
            System.TimeSpan ts = new System.TimeSpan(0, 0, (int)ts0.TotalSeconds);
            textTime.text = string.Format("{0}", ts);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
}
