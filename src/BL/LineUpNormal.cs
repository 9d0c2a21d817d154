/*
 * Fills one text-row section of the lineup: a header of up to five rarity stars and a label,
 * followed by one row per entry cloned from the namenormal template under contents. Set and
 * SetTitle format the header, CreateNormal adds card rows, and CreateNormalB adds money, ruby,
 * medal, item or episode rows. Per-entry rates come from the owning LineUp passed as obj, through
 * GetSumRate and GetDivison. The static LineUp flags decide whether rates are hidden or guaranteed
 * counts are shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
    public class LineUpNormal : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private GameObject lineupcontents;//とりあえず
        [UnityEngine.SerializeField]
        private Text textrarity;//レアリティ
        [UnityEngine.SerializeField]
        private GameObject namenormal; //カードの名前
        [UnityEngine.SerializeField]
        private GameObject contents;
        [UnityEngine.SerializeField]
        private Image mitemicon;

        /// <summary>
        /// Star objects. The header code indexes the first five, so the list needs at least five
        /// entries.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<GameObject> mListRare;

        /// <summary>
        /// Floor factor fetched from LineUp; headers are floored to three decimals with it.
        /// </summary>
        private float magnitication;

        /// <summary>
        /// Header for the guaranteed section: every star hidden and a fixed label.
        /// </summary>
        public void SetDefineTitle()
        {
            for (int i = 0; i < 5; i++)
            {
                mListRare[i].SetActive(false);
            }
            textrarity.text = string.Format("確定ラインナップ");
        }

        public void Set(GameObject obj, int rarity, double percent)
        {
            for (int i = 0; i < 5; i++)
            {
                // Shows the first rarity stars: rarity 2 lights stars 0 and 1 and hides stars 2 to
                // 4.
                mListRare[i].SetActive(i < rarity);
            }
            magnitication = obj.GetComponent<LineUp>().GetMagnitication();
            // Floors to three decimals, so 12.34567 becomes 12.345. The float cast limits the
            // precision.
            percent = Mathf.Floor((float)percent * magnitication);
            percent /= magnitication;
            textrarity.text = string.Format(" 確率{0}%", percent);
            if (LineUp.isPrecentHide)
            {
                textrarity.text = string.Empty;

                // With the text cleared, every rarity except 2 gets a top padding of 50.
                if (rarity != 2){
                    // 表示しないけど、改行は行いたい
                    GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.top = 50;
                }
            }
        }

        /// <summary>
        /// Header with no stars. Later checks override earlier text, so an event-guaranteed entry
        /// shows a draw count; otherwise hidden rates show only the item label; otherwise a
        /// non-guaranteed header shows the label with its percentage; otherwise only the percentage
        /// is shown.
        /// </summary>
        public void SetTitle(GameObject obj, double percent, bool isDefineLineup = false)
        {
            for (int i = 0; i < 5; i++)
            {
                mListRare[i].SetActive(false);
            }
            magnitication = obj.GetComponent<LineUp>().GetMagnitication();
            percent = Mathf.Floor((float)percent * magnitication);
            percent /= magnitication;
            textrarity.text = string.Format(" 確率{0}%", percent);
            if (isDefineLineup == false)
            {
                textrarity.text = string.Format("{0}　確率{1}%", "アイテム", percent);
            }
            if (LineUp.isPrecentHide)
            {
                textrarity.text = "アイテム";
                GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.top = 50;
            }
            if (isDefineLineup && LineUp.isEvent)
            {
                textrarity.text = string.Format("{0}回目で確定", percent);
            }
        }

        /// <summary>
        /// Adds one card row: an evolution icon with a full-width space prefix, the card name, the
        /// character's full name and, for non-guaranteed entries, the entry's rate.
        /// </summary>
        public void CreateNormal(GameObject obj, BL.MD.GachaLineup cardId)
        {
            Card cardData = Singleton<MasterData>.instance.GetCardById(cardId.data_id);
            Character charData = Singleton<MasterData>.instance.GetCharacterById((int)cardData.characterId);

            GameObject nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
            nameok.gameObject.SetActive(true);
            nameok.transform.SetParent(contents.transform, false);
            string msg = string.Empty;

            EVOLUTION evo = Singleton<MasterData>.instance.GetEvolutionById(cardData.id);
            // UKE, SEME and FRIEND show their icon and indent the text. NORMAL hides the icon and
            // does not indent. Any other value hides the icon but keeps the indent.
            if (evo == EVOLUTION.UKE)
            {
                msg = "　　　";
                nameok.transform.Find("Image").GetComponent<Image>().sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
            }
            else if (evo == EVOLUTION.SEME)
            {
                msg = "　　　";
                nameok.transform.Find("Image").GetComponent<Image>().sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
            }
            else if (evo == EVOLUTION.FRIEND)
            {
                msg = "　　　";
                nameok.transform.Find("Image").GetComponent<Image>().sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
            }
            else if (evo == EVOLUTION.NORMAL)
            {
                msg = string.Empty;
                nameok.transform.Find("Image").gameObject.SetActive(false);
            }
            else
            {
                msg = "　　　";
                nameok.transform.Find("Image").gameObject.SetActive(false);
            }

            string rite = string.Empty;
            // Only rate-based entries show a rate.
            if (cardId.fix_count == 0)
            {
                // 確定ラインナップの場合、レート表示いらない
                double magnitication = obj.GetComponent<LineUp>().GetSumRate();
                double division = obj.GetComponent<LineUp>().GetDivison();
                rite = ViewRate(cardId.rate, magnitication, division);
            }
            nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}{1}{2}", msg + cardData.name, charData.GetFullName(), rite);

        }
        /// <summary>
        /// Adds one non-card row. Money, ruby and medal rows show the count with a unit, and item
        /// and episode rows show a name from master data. Any other type only logs an error and
        /// adds no row. The item icon is destroyed first on every call.
        /// </summary>
        public void CreateNormalB(GameObject obj, BL.MD.GachaLineup cardId)//コイン
        {
            UnityEngine.Object.Destroy(mitemicon.gameObject);
            GameObject nameok = null;
            if (cardId.data_type == (int)GachaLineupType.Manny)
            {
                nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
                nameok.gameObject.SetActive(true);
                nameok.transform.SetParent(contents.transform, false);

                nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}マニー",cardId.count);
            }
            else if (cardId.data_type == (int)GachaLineupType.Ruby)
            {
                nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
                nameok.gameObject.SetActive(true);
                nameok.transform.SetParent(contents.transform, false);
                nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}ルビー", cardId.count);
            }
            else if (cardId.data_type == (int)GachaLineupType.Item)
            {
                Item item = Singleton<MasterData>.instance.GetItemById(cardId.data_id);
                nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
                nameok.gameObject.SetActive(true);
                nameok.transform.SetParent(contents.transform, false);
                nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}", item.name);
            }
            else if (cardId.data_type == (int)GachaLineupType.Episode)
            {
                StoryScenario scenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(cardId.data_id);
                nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
                nameok.gameObject.SetActive(true);
                nameok.transform.SetParent(contents.transform, false);
                nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}", scenario.title);
            }
            else if (cardId.data_type == (int)GachaLineupType.MEDAL)
            {
                nameok = (GameObject)UnityEngine.Object.Instantiate(namenormal);
                nameok.gameObject.SetActive(true);
                nameok.transform.SetParent(contents.transform, false);
                nameok.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}メダル", cardId.count);
            }
            else {
                Debug.LogError(cardId.data_type + "  " +  cardId.rate);
            }

            // Guaranteed entries keep the bare label.
            if (cardId.fix_count != 0)
            {
                return;
            }

            // nameok is null only for an unknown type, which gets no rate.
            if (nameok != null)
            {
                // 確定ラインナップの場合、レート表示いらない
                double magnitication = obj.GetComponent<LineUp>().GetSumRate();
                double division = obj.GetComponent<LineUp>().GetDivison();

                string rite = ViewRate(cardId.rate, magnitication, division);

                nameok.GetComponent<UnityEngine.UI.Text>().text += rite;
            }

        }

        /// <summary>
        /// Returns rate * divison / magnitication, cut (not rounded) to two decimals by the int
        /// cast. For example, rate 7 with divison 100 and magnitication 300 gives 2.333, shown as
        /// 2.33. The result is empty when rates are hidden.
        /// </summary>
        private string ViewRate(double rate, double magnitication, double divison)
        {
            double rite =  rate * magnitication;
            rite = ( rate * divison )/ magnitication;
            int ritet = (int)(rite * 100);
            rite = ritet / 100.0;
            string newrite = string.Format("<size=18>　　{0}%</size>", rite.ToString());
            if (LineUp.isPrecentHide) {
                newrite = string.Empty;
            }
            return newrite;
        }
    }
}
