/*
 * Builds the gacha lineup screen. SetSecretFileNme splits the shared lineup list into rate-based
 * groups (SSR, SR, R and N cards, and non-card items) and guaranteed entries, then fills the
 * scroll content with one section per group from the rarelineup or normallineup templates. All
 * rates are totalled into sumrate before any group share is computed. The section components
 * LineUpRare and LineUpNormal call back into this component through GetSumRate, GetDivison and
 * GetMagnitication to format per-entry rates. SetDefineLineup shows only a supplied guaranteed
 * list, and CreateExchangeList fills the content with a ticket exchange list on the dialog layer
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;


namespace BL
{
    public class LineUp : MonoBehaviour
    {
        /// <summary>
        /// Parent of every section created here; sections appear in the order they are
        /// instantiated.
        /// </summary>
        [UnityEngine.SerializeField]
        private GameObject lineupcontents;//コンテンツ

        [UnityEngine.SerializeField]
        private Text secretfilename;//タイトル

        [UnityEngine.SerializeField]
        private GameObject rarelineup;

        [UnityEngine.SerializeField]
        private GameObject normallineup;

        [UnityEngine.SerializeField]
        private GameObject mExchangelineup;

        [UnityEngine.SerializeField]
        private Button closebutton;

        /// <summary>
        /// Turns a share of the total into a percentage: a group summing to 30 out of a total of
        /// 120 gives 30 / 120 * 100 = 25.
        /// </summary>
        private const double DIVISION = 100.0;

        /// <summary>
        /// Sum of the rate of every non-guaranteed entry, accumulated by AddRate. It is the
        /// denominator of every group share and every per-entry rate, so all AddRate calls have to
        /// finish before the first CalcRate.
        /// </summary>
        private double sumrate;

        /// <summary>
        /// Percent headers are floored to three decimals with this factor: 33.33333 * 1000 floors
        /// to 33333, which divides back to 33.333.
        /// </summary>
        private const float MAGNIFICATION = 1000.0f;

        /// <summary>
        /// Static and shared by every instance. Only the value 3 is checked here, where it switches
        /// the divisor and the total returned to the section components.
        /// </summary>
        public static int lineuptype = 0;

        /// <summary>
        /// Static flag read by the section components; when it is set they show no percentages.
        /// </summary>
        public static bool isPrecentHide;

        // ガチャ引けるだけラインナップ作る用
        public static bool isEvent;

        // t_event_lineup用
        public double GetDivison()
        {
            // Multiplier applied to an entry's rate before it is divided by GetSumRate. With
            // lineuptype 3 the rate is used as is instead of being scaled to a percentage.
            var dei = DIVISION;
            if (LineUp.lineuptype == 3) { dei = 1.0f; }
            return dei;
        }

        public double GetSumRate()
        {
            var su = sumrate;
            // With lineuptype 3 the denominator is a fixed 1,000,000 instead of the summed rates.
            // An entry of 25000 then shows as 25000 * 1 / 1000000 = 0.025, which the caller's
            // two-decimal truncation cuts to 0.02.
            if (LineUp.lineuptype == 3) { su = 1.0f * 1000000.0f; }
            return su;
        }

        public float GetMagnitication()
        {
            return MAGNIFICATION;
        }


        public void SetSecretFileNme(string name)
        {
            // Without lineup data nothing is built: an OK dialog is shown, and its button resets
            // the gacha screen.
            if (Singleton<OtherData>.instance.lineups == null || Singleton<OtherData>.instance.lineups.Count <= 0)
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("通信エラー", "ラインナップの取得に失敗しました。\nガチャ情報を更新します。", "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Gacha);
                    }
                    , IXVEBEXManager.ModalDialogType.OS);
                return;
            }

            // Rate-based sections are built first, so the guaranteed section below is always
            // appended after them.
            this.CreateLineups();

            secretfilename.text = string.Format("『{0}』ラインナップ", name);

            // Becomes true at the first guaranteed entry, so the guaranteed title is created at
            // most once and only when such an entry exists.
            bool dedine = false;

            foreach (var lineup in Singleton<OtherData>.instance.lineups)
            {
                // fix_count 0 marks a rate-based entry, which CreateLineups has already placed.
                if (lineup.fix_count == 0)
                {
                    continue;
                }

                if (dedine == false)
                {
                    dedine = true;
                    this.CreateDefineTitle();
                }
                this.DefineLineup(lineup);
            }
        }

        /// <summary>
        /// No rate sections are built here and sumrate is not touched; every entry in list goes
        /// through the guaranteed layouts.
        /// </summary>
        public void SetDefineLineup(string name, List<GachaLineup> list)
        {
            secretfilename.text = string.Format("『{0}』確定ラインナップ", name);

            // Only the guaranteed section: its title once, before the first entry, and never when
            // there are none.
            if (list.Count > 0)
            {
                this.CreateDefineTitle();
            }

            foreach (var lineup in list)
            {
                this.DefineLineup(lineup);
            }
        }

        /// <summary>
        /// One guaranteed entry: SR and above use the large card layout, lower rarities the text
        /// row layout, anything but a card the item row.
        /// </summary>
        private void DefineLineup(GachaLineup lineup)
        {
            if (lineup.data_type == (int)LineUpType.Card)
            {
                Card cd = Singleton<MasterData>.instance.GetCardById(lineup.data_id);
                if (cd.rarity >= ((int)RarelityType.SR))
                {
                    this.DefineLineupCard(lineup);
                }
                else
                {
                    this.DefineLineupNormal(lineup);
                }
            }
            else
            {
                this.DefineLineupItem(lineup);
            }
        }

        /// <summary>
        /// Groups the non-guaranteed entries by rarity, totals their rates, and builds one section
        /// per non-empty group in the order SSR, SR, R, N, items.
        /// </summary>
        private void CreateLineups()
        {

            List<BL.MD.GachaLineup> Cardtype4 = new List<GachaLineup>();

            List<BL.MD.GachaLineup> Cardtype3 = new List<GachaLineup>();

            List<BL.MD.GachaLineup> Cardtype2 = new List<GachaLineup>();

            List<BL.MD.GachaLineup> Cardtype1 = new List<GachaLineup>();

            List<BL.MD.GachaLineup> ItemType = new List<GachaLineup>();

            foreach (var lineup in Singleton<OtherData>.instance.lineups)
            {
                if (lineup.fix_count != 0)
                {
                    continue;
                }

                if (lineup.data_type == (int)LineUpType.Card)
                {
                    BL.MD.Card card = Singleton<MasterData>.instance.GetCardById(lineup.data_id);
                    // A card whose rarity matches none of the four cases is logged and left out of
                    // every group, so its rate counts toward no total.
                    switch (card.rarity)
                    {
                        case ((int)RarelityType.SSR):
                            Cardtype4.Add(lineup);
                            break;
                        case ((int)RarelityType.SR):
                            Cardtype3.Add(lineup);
                            break;
                        case ((int)RarelityType.R):
                            Cardtype2.Add(lineup);
                            break;
                        case ((int)RarelityType.N):
                            Cardtype1.Add(lineup);
                            break;
                        default:
                            Debug.Log("エラー");
                            break;
                    }
                }
                else
                {
                    ItemType.Add(lineup);

                }
            }
            // Every group is added to sumrate before any CalcRate, because each share is taken of
            // the grand total.
            this.AddRate(Cardtype4);
            this.AddRate(Cardtype3);
            this.AddRate(Cardtype2);
            this.AddRate(Cardtype1);
            this.AddRate(ItemType);

            // Example: group rates 3, 12, 35, 50 and 0 give a sumrate of 100 and shares of 3, 12,
            // 35, 50 and 0 percent. With no entries at all, sumrate is 0 and each share is NaN,
            // but every section is then skipped as empty.
            double rate1 = this.CalcRate(Cardtype4);
            double rate2 = this.CalcRate(Cardtype3);
            double rate3 = this.CalcRate(Cardtype2);
            double rate4 = this.CalcRate(Cardtype1);
            double rate5 = this.CalcRate(ItemType);

            var list = new List<double> { rate1, rate2, rate3, rate4, rate5 };

            Debug.Log(" 0        " + list[0]);
            Debug.Log(" 1        " + list[1]);
            Debug.Log(" 2        " + list[2]);
            Debug.Log(" 3        " + list[3]);
            Debug.Log(" 4        " + list[4]);

            // SSR and SR use the card-tile section; R, N and items use the text-row section.
            this.Rare(Cardtype4, list[0]);
            this.Rare(Cardtype3, list[1]);
            this.Normal(Cardtype2, list[2]);
            this.Normal(Cardtype1, list[3]);
            this.Item(ItemType, list[4]);
        }

        /// <summary>
        /// Accumulates into the instance field sumrate, which starts at 0.
        /// </summary>
        private void AddRate(List<GachaLineup> lu)
        {
            foreach (GachaLineup _lineup in lu)
            {
                sumrate += _lineup.rate;
            }
        }

        /// <summary>
        /// Returns the group's share of sumrate as a percentage, so a group totalling 12 out of 100
        /// gives 12.
        /// </summary>
        private double CalcRate(List<GachaLineup> lu)
        {
            var newrate = 0.0;
            foreach (GachaLineup _lineup in lu)
            {
                newrate += _lineup.rate;
            }
            newrate = newrate / sumrate * DIVISION;
            return newrate;
        }

        /// <summary>
        /// Builds one card-tile section for a single rarity group. The header's stars come from the
        /// first entry's card, since every entry in the group has the same rarity.
        /// </summary>
        private void Rare(List<GachaLineup> cardids, double rate)
        {
            if (cardids.Count < 1)
            {
                return;
            }
            Card cd = Singleton<MasterData>.instance.GetCardById(cardids[0].data_id);
            // Each section is instantiated, activated, and parented without keeping world
            // position, so that it lays out inside the content.
            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(rarelineup);
            rareobj.gameObject.SetActive(true);
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpRare>().Set(this.gameObject, cd.rarity, rate);

            foreach (GachaLineup cardId in cardids)
            {
                rareobj.GetComponent<LineUpRare>().CreateRare(this.gameObject, cardId);
            }

        }

        private void Normal(List<GachaLineup> cardids, double rate)
        {
            if (cardids.Count < 1)
            {
                return;
            }

            Card cd = Singleton<MasterData>.instance.GetCardById(cardids[0].data_id);
            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(normallineup);
            rareobj.gameObject.SetActive(true);
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpNormal>().Set(this.gameObject, cd.rarity, rate);

            foreach (GachaLineup cardId in cardids)
            {
                rareobj.GetComponent<LineUpNormal>().CreateNormal(this.gameObject, cardId);
            }

        }
        /// <summary>
        /// Items have no rarity, so the header is set through SetTitle, which hides all stars. The
        /// section also gets a top padding of 80, which the card sections do not set.
        /// </summary>
        private void Item(List<GachaLineup> cardids, double rate)
        {
            if (cardids.Count < 1)
            {
                return;
            }

            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(normallineup);
            rareobj.gameObject.SetActive(true);
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpNormal>().SetTitle(this.gameObject, rate);
            rareobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.top = 80;
            foreach (GachaLineup cardId in cardids)
            {
                rareobj.GetComponent<LineUpNormal>().CreateNormalB(this.gameObject, cardId);
            }

        }

        /// <summary>
        /// Destroys the close button as well as this object.
        /// </summary>
        public void CloseButton()
        {
            UnityEngine.Object.Destroy(closebutton.gameObject);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Header section for the guaranteed entries, built from the normal-row template with its
        /// own padding; it holds no rows.
        /// </summary>
        private void CreateDefineTitle()
        {
            var lineupobj = Instantiate(normallineup);
            lineupobj.GetComponent<LineUpNormal>().SetDefineTitle();
            lineupobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.top = 65;
            lineupobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.bottom = 15;
            lineupobj.gameObject.SetActive(true);
            lineupobj.transform.SetParent(lineupcontents.transform, false);
        }

        /// <summary>
        /// Each guaranteed card of SR or higher gets its own card-tile section. fix_count is passed
        /// where the group percentage would go, and the header shows it as a draw count when
        /// isEvent is set.
        /// </summary>
        private void DefineLineupCard(GachaLineup cardId)
        {
            Card cd = Singleton<MasterData>.instance.GetCardById(cardId.data_id);
            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(rarelineup);
            rareobj.gameObject.SetActive(true);
            rareobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.bottom = 55;
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpRare>().Set(this.gameObject, cd.rarity, cardId.fix_count, true);

            rareobj.GetComponent<LineUpRare>().CreateRare(this.gameObject, cardId);
        }

        /// <summary>
        /// A lower-rarity guaranteed card gets a one-row section. Its header receives fix_count as
        /// in DefineLineupCard, and its row shows no rate because fix_count is not 0.
        /// </summary>
        private void DefineLineupNormal(GachaLineup cardId)
        {
            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(normallineup);
            rareobj.gameObject.SetActive(true);
            rareobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.bottom = 25;
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpNormal>().SetTitle(this.gameObject, cardId.fix_count, true);

            rareobj.GetComponent<LineUpNormal>().CreateNormal(this.gameObject, cardId);
        }
        /// <summary>
        /// Same as DefineLineupNormal, but with an item row instead of a card row.
        /// </summary>
        private void DefineLineupItem(GachaLineup cardId)
        {
            GameObject rareobj = (GameObject)UnityEngine.Object.Instantiate(normallineup);
            rareobj.gameObject.SetActive(true);
            rareobj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding.bottom = 25;
            rareobj.transform.SetParent(lineupcontents.transform, false);
            rareobj.GetComponent<LineUpNormal>().SetTitle(this.gameObject, cardId.fix_count, true);

            rareobj.GetComponent<LineUpNormal>().CreateNormalB(this.gameObject, cardId);
        }

        private static System.Action cgk;

        /// <summary>
        /// チケット交換用ラインナップを生成
        /// </summary>
        public IEnumerator CreateExchangeList(int itemid)
        {
            Debug.LogWarning("ラインナップ一覧" + itemid);

            string title = string.Empty;

            // The title comes from the master item named by itemid; the same id is handed to each
            // entry for its exchange confirmation.
            Item masterItem = Singleton<MasterData>.instance.GetItemById(itemid);
            title = masterItem.name;

            // タイトル名
            secretfilename.text = string.Format("{0}", title);

            // Moves this panel onto the dialog layer, at the parent's origin with unit scale.
            this.gameObject.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
            this.gameObject.transform.localScale = Vector2.one;
            this.gameObject.transform.localPosition = Vector2.zero;

            // A single exchange section receives every entry of the shared exchange list.
            var rareobj = Instantiate(mExchangelineup);
            rareobj.transform.SetParent(lineupcontents.transform, false);

            for (int i = 0; i < Singleton<OtherData>.instance.exchangelineup.Count; i++)
            {
                rareobj.GetComponent<LineupExchange>().CreateRare(this.gameObject, Singleton<OtherData>.instance.exchangelineup[i], itemid);
            }

            // Yields once, after the whole list has been built in the coroutine's first step.
            yield return null;
        }

    }
}
