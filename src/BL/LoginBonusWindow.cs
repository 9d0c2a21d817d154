/*
 * Drives a login-bonus sheet window for either the normal or the event calendar. Setup turns the
 * day count into a zero-based index, creates one item per square, marks earlier days as received
 * and keeps today's item. Get, Gray, Gray2 and SetShinyReflect act on that item, so Setup must run
 * before them. PopUpNextIcon highlights the coming square, clearing all received marks once the
 * count passes the sheet size, then animates a hint message and a bobbing, fading next-icon. The
 * remaining public methods fill the item name, period text, header and background from the sheet
 * data in OtherData.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class LoginBonusWindow : MonoBehaviour
    {

        /// <summary>
        /// ChangeHeader and ChangeBackGround cast their int category to this enum: 0 is NORMAL and
        /// 1 is EVENT.
        /// </summary>
        public enum SEETTYPE
        {
            NORMAL,
            EVENT
        }

        [SerializeField] List<Image> images;
        [SerializeField] LoginBonusItem prefabLoginBonusItem;
        [SerializeField] Transform itemsGroup;
        [SerializeField] Transform nextBase;
        [SerializeField] Text loginmessage;//今日もらえるアイテムメッセージ
        [SerializeField] Text textseetname;
        [SerializeField] Text textheld;
        [SerializeField] Image imagePeriod;//開催期間を囲う赤い線
        [SerializeField] Text textPeriod;//開催期間テキスト

        GameObject itemicon;
        LoginBonusItem todayItem;
        [SerializeField] GameObject imagenormalname;
        [SerializeField] GameObject imageeventname;
        [SerializeField] GameObject imagenext;
        [SerializeField] GameObject nextmessage;//もらえるアイテムメッセージ
        Vector2 firstpos;//もらえるアイテムメッセージ元位置

        List<LoginBonusItem> bonusitems = new List<LoginBonusItem>();
        private float fadespeed = 0.5f;//もらえるアイテムメッセージfadespeed
        private float windowuptime = 0.5f;//もらえるアイテムメッセージwindowup
        private float addwindowup = 30f;//もらえるアイテムメッセージwindowup
        private float interval = 0.8f;//もらえるアイテムメッセージインターバル

        /// <summary>
        /// Records the message's resting position before hiding it, so ViewNext can slide it back
        /// to the same place later.
        /// </summary>
        private void Awake()
        {
            textheld.enabled = false;
            textPeriod.enabled = false;
            imagePeriod.enabled = false;
            imagenext.SetActive(false);
            firstpos = nextmessage.transform.localPosition;
            nextmessage.SetActive(false);
        }

        //ログインウィンドウのセットアップ
        public void Setup(LoginBonusBoard loginsheet, int logincount, SEETTYPE seettype)
        {
            // The caller's count is one-based, and this turns it into today's square index; with a
            // count of 3, squares 0 and 1 are received and square 2 is today.
            logincount--;
            int max = 0;
            //シートの最大数を取得
            if (seettype == SEETTYPE.NORMAL)
            {
                max = Singleton<OtherData>.instance.LoginNormal.listsuare.Count;
            }
            if (seettype == SEETTYPE.EVENT)
            {
                max = Singleton<OtherData>.instance.LoginEvent.listsuare.Count;
            }
            // max comes from OtherData, but the squares are read from loginsheet, so loginsheet
            // must hold at least max squares.
            for (var i = 0; i < max; i++)
            {
                //アイテム生成
                var item = IXVEBEXManager.Create<LoginBonusItem>(prefabLoginBonusItem, itemsGroup);

                // Both branches make the same calls: each item is set up first as not received and
                // then with i < logincount.
                if((i < Singleton<OtherData>.instance.LoginNormal.listsuare.Count)&&(Singleton<OtherData>.instance.LoginNormal.listsuare[i].item_id!=0))
                {
                    //通常
                    item.GetComponent<LoginBonusItem>().Setup(false, loginsheet.listsuare[i].item_id,loginsheet.listsuare[i].type, i + 1);
                    item.Setup(i < logincount, loginsheet.listsuare[i].item_id, loginsheet.listsuare[i].type, i + 1);
                }
                else
                {
                    //イベント
                    item.GetComponent<LoginBonusItem>().Setup(false, loginsheet.listsuare[i].item_id, loginsheet.listsuare[i].type, i + 1);
                    item.Setup(i < logincount, loginsheet.listsuare[i].item_id, loginsheet.listsuare[i].type, i + 1);
                }                

   
                //すでに受け取った状態をにする
                if (i < logincount)
                {
                    item.GetComponent<LoginBonusItem>().grayout.enabled = false;
                    item.GetComponent<LoginBonusItem>().receive.enabled = true;
                }
                else
                {
                    item.GetComponent<LoginBonusItem>().grayout.enabled = false;
                }

                //今日のボーナスアイテム取得
                bonusitems.Add(item);
                // If the count lies beyond the sheet, no square matches here and todayItem and
                // itemicon stay unset.
                if (i == logincount)
                {
                    todayItem = item;//受け取る対象を渡す
                    itemicon = todayItem.gameObject;

                }
            }
        }

        //受け取ったとき報酬アイテムからスタンプが出てくる
        public void Get(Action action)
        {
            // Gives the today icon full colour, then passes 0.2, nextBase and the callback to the
            // item's SetStamp, which decides when action runs.
            itemicon.GetComponent<Image>().color = Color.white;
            todayItem.SetStamp(0.2f,nextBase, action);

            return;
        }


        /// <summary>
        /// Turns off the shine and shows the grayout, then tweens its fill from the current amount
        /// to 0 over one second and calls action when the tween completes.
        /// </summary>
        public void Gray(Action action)
        {
            //報酬アイテムの光を消す
            itemicon.GetComponent<LoginBonusItem>().SetShinyReflect(false);
            itemicon.GetComponent<LoginBonusItem>().grayout.enabled = true;
            DOTween.To(() => itemicon.GetComponent<LoginBonusItem>().grayout.fillAmount, (float fillAmount) => { itemicon.GetComponent<LoginBonusItem>().grayout.fillAmount = fillAmount; }, 0, 1)
                .OnComplete(() =>
                {
                    action();
                });
        }

        //Cマスクをかぶせる
        public void Gray2()
        {
            // Shows the received mark on today's square, as Setup does for past days.
            itemicon.GetComponent<LoginBonusItem>().receive.enabled = true;
        }

        public void SetShinyReflect(bool active)
        {
            itemicon.GetComponent<LoginBonusItem>().SetShinyReflect(active);
        }

        public void PopUpNextIcon(int logincount, SEETTYPE seettype)
        {
            int max = 0;
            //シートの最大数を取得
            if (seettype == SEETTYPE.NORMAL)
            {
                max = Singleton<OtherData>.instance.LoginNormal.listsuare.Count;
            }
            if (seettype == SEETTYPE.EVENT)
            {
                max = Singleton<OtherData>.instance.LoginEvent.listsuare.Count;
            }

            // Event sheets stop here once the count passes their size, while normal sheets go on
            // and restart at the first square.
            if (seettype == SEETTYPE.EVENT && max < logincount)
                return;

            // ResetRewardPanel must see the raw count before SetLoginCount rewrites it, because
            // both compare that count with max.
            ResetRewardPanel(seettype, logincount);
            logincount = SetLoginCount(seettype, logincount);

            // Example with a seven-square normal sheet: a count of 5 highlights square 4, and a
            // count of 8 clears all marks and highlights square 0.
            bonusitems[logincount].GetComponent<LoginBonusItem>().mask.gameObject.SetActive(true);
            bonusitems[logincount].GetComponent<LoginBonusItem>().SetShinyReflect(true);

            ViewNext();
        }

        /// <summary>
        /// logincountがboxの最大数を超えた場合報酬受け取り状態をメセット
        /// </summary>
        /// <param name="seettype"></param>
        /// <param name="logincount"></param>
        void ResetRewardPanel(SEETTYPE seettype, int logincount)
        {
            int max = 0;
            //シートの最大数を取得
            if (seettype == SEETTYPE.NORMAL)
            {
                max = Singleton<OtherData>.instance.LoginNormal.listsuare.Count;
            }
            if (seettype == SEETTYPE.EVENT)
            {
                max = Singleton<OtherData>.instance.LoginEvent.listsuare.Count;
            }

            // Only a count strictly greater than max resets the marks; a count equal to max keeps
            // them.
            if(max < logincount)
            {
                foreach (var x in bonusitems)
                {
                    x.GetComponent<LoginBonusItem>().grayout.enabled = false;
                    x.GetComponent<LoginBonusItem>().receive.enabled = false;
                    x.GetComponent<LoginBonusItem>().chackmark.enabled = false;
                }
            }
        }

        /// <summary>
        /// Turns the raw login count into the index of the square that PopUpNextIcon highlights.
        /// </summary>
        int SetLoginCount(SEETTYPE seettype,int logincount)
        {
            int max = 0;
            //シートの最大数を取得
            if (seettype == SEETTYPE.NORMAL)
            {
                max = Singleton<OtherData>.instance.LoginNormal.listsuare.Count;
            }
            if (seettype == SEETTYPE.EVENT)
            {
                max = Singleton<OtherData>.instance.LoginEvent.listsuare.Count;
            }
            // A count past the sheet size restarts at 0. Otherwise it drops by one only when the
            // count is above 0: 5 gives 4, 2 gives 1, 1 gives 0 and 0 stays 0.
            if (max < logincount)
            {
                logincount = 0;
            }

            if (0 < logincount)
                logincount -= 1;

            return logincount;
        }

        //次にもらえるアイテム名を表示
        public void ViewNextItem(int nextitem, SEETTYPE seettype)
        {
            Square temp = null;
            if (seettype == SEETTYPE.NORMAL)
            {
                int item_max = Singleton<OtherData>.instance.LoginNormal.listsuare.Count;
                // An index at or past the sheet size wraps to the first square, so on a
                // seven-square sheet 7 shows square 0.
                nextitem = item_max <= nextitem ? 0 : nextitem;
                temp = Singleton<OtherData>.instance.LoginNormal.listsuare[nextitem];
            }
            if (seettype == SEETTYPE.EVENT)
            {
                int item_max = Singleton<OtherData>.instance.LoginEvent.listsuare.Count;
                nextitem = item_max <= nextitem ? 0 : nextitem;
                temp = Singleton<OtherData>.instance.LoginEvent.listsuare[nextitem];
            }
            // temp stays null only when seettype is neither enum value.
            if (temp == null)
                return;

            string itemname = Utility.GetItemNameAndNum((Utility.ItemType)temp.type, temp.item_id, temp.count);
            loginmessage.text = string.Format("{0}", itemname);
        }


        /// <summary>
        /// With msg the period text shows it as given; without it, both event times are read with
        /// DateTime.Parse, so they must be in a form that parser accepts.
        /// </summary>
        public void ViewHeldText(string msg = null)
        {

            //期間が数字ならこちら
            textPeriod.enabled = true;//期間を有効にする
            if (msg != null)
            {
                textPeriod.text = string.Format("{0}", msg);//期間イベント名
            }
            else
            {
                DateTime startDate = System.DateTime.Parse(Singleton<OtherData>.instance.LoginEvent.start_time);
                DateTime endDate = System.DateTime.Parse(Singleton<OtherData>.instance.LoginEvent.end_time);
                textPeriod.text = string.Format("期間:{0} ～ {1}", startDate.ToString("yyyy/M/d HH:mm:ss"), endDate.ToString("yyyy/M/d HH:mm:ss"));//期間イベント名
            }

            //期間期間有効にする
            textheld.enabled = true;//期間を有効にする
            imagePeriod.enabled = true;
        }

        /// <summary>
        /// An empty header in the sheet falls back to a built-in asset path, and category values
        /// other than 0 and 1 only log a message.
        /// </summary>
        public void ChangeHeader(int category)
        {
            string temp = string.Empty;
            switch ((SEETTYPE)category)
            {
                case SEETTYPE.NORMAL:
                    temp = string.IsNullOrEmpty(Singleton<OtherData>.instance.LoginNormal.header) ? "loginbonus/header/rogin_title_frame_normal" : Singleton<OtherData>.instance.LoginNormal.header;
                    imagenormalname.GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(temp);
                    imagenormalname.SetActive(true);
                    break;
                case SEETTYPE.EVENT:
                    temp = string.IsNullOrEmpty(Singleton<OtherData>.instance.LoginEvent.header) ? "loginbonus/header/rogin_title_frame_limited" : Singleton<OtherData>.instance.LoginEvent.header;
                    imageeventname.GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(temp);
                    imageeventname.SetActive(true);
                    break;
                default:
                    Debug.Log("■■■■■■■■■■■■■■■■■■■■■■■■ ログインボーナス存在しないヘッダーです ■■■■■■■■■■■■■■■■■■■■■■■■");
                    break;
            }
        }

        /// <summary>
        /// Unlike ChangeHeader there is no fallback, so the sheet's background name is used as it
        /// stands; other category values leave the sprite unchanged.
        /// </summary>
        public void ChangeBackGround(int category)
        {
            switch ((SEETTYPE)category)
            {
                case SEETTYPE.NORMAL:
                    this.GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(Singleton<OtherData>.instance.LoginNormal.background);
                    break;
                case SEETTYPE.EVENT:
                    this.GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(Singleton<OtherData>.instance.LoginEvent.background);
                    break;
                default:
                    //存在しない
                    break;
            }
        }

        /// <summary>
        /// The message's alpha is sent toward 0 and then faded to 1 over fadespeed. At the same
        /// time it rises addwindowup units to its resting y over windowuptime. After interval more
        /// seconds the next-icon is shown and starts fading and bobbing.
        /// </summary>
        void ViewNext()
        {
            //横
            nextmessage.SetActive(true);
            var _fade = nextmessage.GetComponent<CanvasGroup>();
            _fade.DOFade(0, 0.01f);
            _fade.DOFade(1 , fadespeed);

            //縦
            nextmessage.transform.localPosition = new Vector2(nextmessage.transform.localPosition.x ,firstpos.y- addwindowup);
            var _rect = nextmessage.GetComponent<RectTransform>();
            _rect.DOLocalMoveY(firstpos.y , windowuptime)
                .OnComplete(()=> {

                    var _s = DOTween.Sequence();
                    _s.InsertCallback(interval, () =>
                    {
                        imagenext.SetActive(true);
                        FadeNextIcon();
                        // Unity makes a destroyed MonoBehaviour compare equal to null, so the
                        // coroutine is not started if the window is gone when the delayed callback
                        // runs.
                        if (this != null)
                            StartCoroutine(UpdownNextIcon());
                    });
                    _s.Play();
                });
        }

        /// <summary>
        /// Bobs the icon around the position captured at the start. Every 0.05 s the angle grows by
        /// 0.15 radians and the y offset is 17 + 15 * sin(angle), so the icon moves between 2 and
        /// 32 units above that position. At 0.15 the offset is about 19.2.
        /// </summary>
        IEnumerator UpdownNextIcon()
        {
            Vector2 pos = imagenext.transform.localPosition;
            float yy = 0;

            while (true)
            {
                yy += 0.15f;
                // Keeps the angle from growing without bound by resetting it to 0 once it reaches
                // 360.
                if(360f <= yy)
                    yy = 0;
                
                imagenext.transform.localPosition = new Vector2(pos.x, pos.y + (15f * Mathf.Sin(yy))+17);
                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Loops the icon's alpha down to 0 and back, one second each way with a linear ease, until
        /// the tween is killed.
        /// </summary>
        void FadeNextIcon()
        {
            Image readImage = imagenext.GetComponent<Image>();
            DOTween.ToAlpha(() => readImage.color, color => readImage.color = color, 0.0f, 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
