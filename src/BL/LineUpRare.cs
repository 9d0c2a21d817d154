/*
 * Fills one card-tile section. Set lights the header stars and writes the group percentage or the
 * guaranteed count. CreateRare adds a tile per entry showing the card art, its name and a
 * truncated rate. Each tile is a button that opens a zoom view of the card's large image on the
 * dialog layer. Rates use the totals of the LineUp passed as obj, so that LineUp must already hold
 * its final sumrate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BL.MD;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BL
{
    public class LineUpRare : MonoBehaviour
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
        [UnityEngine.SerializeField]
        private List<GameObject> mListRare;

        /// <summary>
        /// The text is written first and the stars last, because the guaranteed event case sets
        /// rarity to 0 to hide every star. For a guaranteed entry without isEvent, no text is
        /// written, so textrarity keeps whatever text it already had.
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
            if (LineUp.isPrecentHide)
            {
                textrarity.text = string.Empty;
            }
            if (isDefineLineup && LineUp.isEvent)
            {
                textrarity.text = string.Format(" {0}回目で確定", percent);
                rarity = 0;
            }
            for (int i = 0; i < 5; i++)
            {
                mListRare[i].SetActive(i < rarity);
            }
        }

        public void CreateRare(GameObject obj, BL.MD.GachaLineup cardId)
        {
            BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(cardId.data_id);

            GameObject rareok = (GameObject)UnityEngine.Object.Instantiate(rareobj);
            // The rarity frame is created as a child of the tile and scaled to fit it.
            GameObject rareimage = Utility.Instantiate(imageBase, rareok.gameObject.transform, true, string.Empty);
            rareimage.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(cd, rareok.gameObject, EVOLUTION.NORMAL);
            rareimage.GetComponent<ImageBaseCard>().SetImageBaseScale(rareok.gameObject);

            double sumrate = obj.GetComponent<LineUp>().GetSumRate();
            // Same formula as ViewRate: rate 6 with division 100 and sumrate 400 gives 1.5,
            // truncated to two decimals.
            double tensum =cardId.rate * obj.GetComponent<LineUp>().GetDivison();

            double rite = tensum / sumrate;
            int ritet = (int)(rite * 100);
            rite = ritet / 100.0;

            string castname = string.Format("{0}\n<size=18>{1}％</size>", cd.name, rite.ToString());
            // Hidden rates and guaranteed entries show only the card name.
            if (LineUp.isPrecentHide || cardId.fix_count != 0)
            {
                castname = string.Format("{0}", cd.name);
            }

            rareok.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = castname;
            rareok.transform.SetParent(contents.transform, false);
            rareok.gameObject.SetActive(true);
            // カードボタンに挿入
            rareok.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
                () =>
                {
                    // The lambda captures cd, so each tile zooms its own card.
                    GameObject burnButton = UnityEngine.Object.Instantiate(cardzoom);
                    burnButton.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
                    burnButton.GetComponent<CardZoom>().SetSprite(cd.l_normal);
                }
            );
        }

        /// <summary>
        /// Builds a tile from a bare card id. It sets the large card sprite directly and labels the
        /// tile with this section's object name instead of the card name; no rate is shown.
        /// </summary>
        public void TestCreateRare(GameObject obj, int id)
        {
            BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(id);

            GameObject rareok = (GameObject)UnityEngine.Object.Instantiate(rareobj);
            rareok.GetComponent<UnityEngine.UI.Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, EVOLUTION.NORMAL);


            GameObject rareimage = Utility.Instantiate(imageBase, rareok.gameObject.transform, true, string.Empty);
            rareimage.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(cd, rareok.gameObject, EVOLUTION.NORMAL);
            rareimage.GetComponent<ImageBaseCard>().SetImageBaseScale(rareok.gameObject);

            rareok.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = this.name;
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
    }
}
