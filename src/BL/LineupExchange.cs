/*
 * Fills the ticket exchange section. Set and the first CreateRare match LineUpRare's header and
 * rate tiles, except that they ignore isPrecentHide and isEvent. The ExchangeLineup overload
 * builds a tile with the card's art and name plus an exchange button. Pressing that button opens a
 * confirmation dialog that is given the card id and the ticket item id. Tapping the tile itself
 * opens the card zoom view, and both dialogs are placed on the dialog layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BL.MD;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BL
{
    public class LineupExchange : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private GameObject lineupcontents;//とりあえず
        [UnityEngine.SerializeField]
        private GameObject imageBase; // カードのレアリティ背景
        [UnityEngine.SerializeField]
        private Text textrarity;//レアリティ
        [UnityEngine.SerializeField]
        private GameObject rareobj;//SSR
        [UnityEngine.SerializeField]
        private Text namerare2; //カードの名前
        [UnityEngine.SerializeField]
        private GameObject contents;
        [UnityEngine.SerializeField]
        private GameObject cardzoom;
        [UnityEngine.SerializeField]
        private Image cardimg;
        /// <summary>
        /// At least five star objects are needed, since Set indexes the first five.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<GameObject> mListRare;

        /// <summary>
        /// 交換用確認ダイアログ
        /// </summary>
        [SerializeField]
        private GameObject mConfirmationDialog;

        /// <summary>
        /// Unlike LineUpRare, a guaranteed header here always shows the count and hides every star,
        /// and nothing is hidden by LineUp.isPrecentHide.
        /// </summary>
        public void Set(GameObject obj, int rarity, double percent, bool isDefineLineup = false)
        {
            float magnitication = obj.GetComponent<LineUp>().GetMagnitication();
            percent = Mathf.Floor((float)percent * magnitication);
            percent /= magnitication;
            if (isDefineLineup == false)
            {
                textrarity.text = string.Format(" 確率{0}%", percent);
            }
            if (isDefineLineup)
            {
                textrarity.text = string.Format(" {0}回目で確定", percent);
            }
            if (isDefineLineup)
            {
                rarity = 0;
            }
            for (int i = 0; i < 5; i++)
            {
                mListRare[i].SetActive(i < rarity);
            }
        }

        /// <summary>
        /// Always shows the truncated rate, whatever the fix_count or the hide flag. The tile's
        /// sprite is the card's large art from the asset bundle.
        /// </summary>
        public void CreateRare(GameObject obj, BL.MD.GachaLineup cardId)
        {
            BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(cardId.data_id);

            GameObject rareok = (GameObject)UnityEngine.Object.Instantiate(rareobj);
            rareok.GetComponent<UnityEngine.UI.Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, EVOLUTION.NORMAL);


            GameObject rareimage = Utility.Instantiate(imageBase, rareok.gameObject.transform, true, string.Empty);
            rareimage.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(cd, rareok.gameObject, EVOLUTION.NORMAL);
            rareimage.GetComponent<ImageBaseCard>().SetImageBaseScale(rareok.gameObject);

            double sumrate = obj.GetComponent<LineUp>().GetSumRate();
            double tensum =cardId.rate * obj.GetComponent<LineUp>().GetDivison();

            // For example, rate 3 with division 100 and sumrate 200 gives 1.5, then truncation to
            // two decimals keeps 1.5.
            double rite = tensum / sumrate;
            int ritet = (int)(rite * 100);
            rite = ritet / 100.0;

            string castname = string.Format("{0}\n<size=18>{1}％</size>", cd.name, rite.ToString());
            
            rareok.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = castname;
            rareok.transform.SetParent(contents.transform, false);
            rareok.gameObject.SetActive(true);
            // カードボタンに挿入
            rareok.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
                () =>
                {
                    GameObject burnButton = UnityEngine.Object.Instantiate(cardzoom);
                    burnButton.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
                    burnButton.GetComponent<CardZoom>().SetSprite(cd.l_normal);
                }
            );
        }

        /// <summary>
        /// Exchange tile: the card is looked up by ex.id and no rate is shown. itemid is captured
        /// for the confirmation dialog.
        /// </summary>
        public void CreateRare(GameObject obj, BL.MD.ExchangeLineup ex, int itemid)
        {
            BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(ex.id);

            GameObject rareok = (GameObject)UnityEngine.Object.Instantiate(rareobj);
            rareok.GetComponent<UnityEngine.UI.Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, EVOLUTION.NORMAL);

            Text cardName = rareok.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
            cardName.text = string.Format("{0}", cd.name);

            GameObject rareimage = Utility.Instantiate(imageBase, rareok.gameObject.transform, true, string.Empty);
            rareimage.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(cd, rareok.gameObject, EVOLUTION.NORMAL);
            rareimage.GetComponent<ImageBaseCard>().SetImageBaseScale(rareok.gameObject);

            // The ExchangeButton child opens the confirmation. It is separate from the tile's own
            // button, which opens the zoom.
            Button exchangeButton =  rareok.transform.Find("ExchangeButton").GetComponent<UnityEngine.UI.Button>();
            exchangeButton.onClick.AddListener(
                () => 
                {
                    // A new dialog is created on each press. It is activated and given the card
                    // and ticket ids before being moved to the dialog layer.
                    var dialogObj = UnityEngine.Object.Instantiate(mConfirmationDialog);
                    dialogObj.gameObject.SetActive(true);
                    dialogObj.GetComponent<BL.ExchangeConfirmationDialog>().SetCardInfromation(ex.id, itemid);
                    dialogObj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
                }
                );

            rareok.transform.SetParent(contents.transform, false);
            rareok.gameObject.SetActive(true);
            // カードボタンに挿入
            rareok.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
                () =>
                {
                    // The lambda captures cd, so the zoom shows this tile's card.
                    GameObject burnButton = UnityEngine.Object.Instantiate(cardzoom);
                    burnButton.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
                    burnButton.GetComponent<CardZoom>().SetSprite(cd.l_normal);
                }
            );
        }
    }
}
