/*
 * Shows the raid member screen. After APIManager loads released characters, it lays out one icon
 * per non-player character across two rows and shows the total power and raid bonus for the raid
 * area. The start button checks BP against the cost of the stage in UserData.selectStageId. If BP
 * is enough, it starts the battle through the API and resets to the battle screen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace BL
{
    public class QuestRaidDeckSelect : ScreenBase
    {
        [SerializeField]
        private GameObject mCharaIcon;

        [SerializeField]
        private Transform mContentsUpper;

        [SerializeField]
        private Transform mContentsLower;

        [SerializeField]
        private Text mTotalAtk;

        [SerializeField]
        private Text mTokkou;

    // Use this for initialization
    protected override IEnumerator ScreenStart()
        {
        var scenename = "大討伐メンバー";
        SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, scenename, () => { SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home); });

        yield return SingletonMonoBehaviour<APIManager>.instance.APIGetReleaseCharacter();

        this.CreateCharaIcon();
        this.MaxPower();
    }

        private void CreateCharaIcon()
        {
            // index is the position in the full master list, counting entries skipped as player
            // characters, so positions 0 to 14 go to the upper row and the rest to the lower.
            var charactersList = Singleton<MasterData>.instance.characters.Select((val, index) => new { val, index });
            foreach (var item in charactersList)
            {
                if (item.val.isPlayer)
                { continue; }
                int charaId = item.val.id;
                var parent = item.index <= 14 ? mContentsUpper : mContentsLower;
                var icon = Utility.Instantiate(mCharaIcon, parent, true, charaId.ToString());
                // Sprite names are numbered from zero with two digits: id 5 loads
                // chara_reinforce_04.
                icon.GetComponent<Image>().sprite = Utility.GetSprite(string.Format("Textures/Character/Grow/chara_reinforce_{0:D2}", charaId - 1));


                //解放済み
                if (Singleton<UserData>.instance.IsCharacterRelease(charaId))
                {
                    // Released characters get a centred pivot and their details for the raid area;
                    // others show the unreleased image.
                    icon.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                    icon.GetComponent<CharaIconData>().SetInfromation(charaId, Singleton<UserData>.instance.GetRaidAreaID()); ;
                }
                else
                //未解放
                {
                    icon.GetComponent<CharaIconData>().ViewNoReleaseImage(true);
                }
            }
        }

        private void MaxPower()
        {
            mTotalAtk.text = string.Format("{0}", Singleton<UserData>.instance.GetTotalPower());
            mTokkou.text = string.Format("{0}%", Singleton<UserData>.instance.GetTotalTokkou(Singleton<UserData>.instance.GetRaidAreaID()));
        }

        public void onClickBattleStart()
        {
            var bs = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.selectStageId);

            // With BP below the stage cost, the heal dialog opens with that cost and the battle
            // does not start.
            if (Singleton<UserData>.instance.GetBp() < bs.bp)
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateBpHealDialog(bs.bp);
            }
            else {

                StartCoroutine(coBattleStart());
            }


        }
        private IEnumerator coBattleStart()
        {
            // The screen reset waits for the battle-start request; deck id 0 is sent for every
            // raid battle.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIBattleStart(deck_id: 0, stage_id: Singleton<UserData>.instance.selectStageId);

            SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestRaidBattle);
        }
    }
}
