/*
 * User-info screen filled once in ScreenStart from UserData and MasterData. It shows money,
 * stones, medals, rank, an experience bar, card counts by rarity and login days. In non-store
 * builds it also shows a caution and a cash limit, and it waits for the cash-limit API before
 * showing the expiry block. Store builds rename the paid-stone label and skip that API call.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	/// <summary>
	/// サブメニュー/ユーザー情報
	/// </summary>
	public class SubMenuUserInfo : ScreenBase
	{
        //ヘッダー
        private Header header;

        [SerializeField] Text mTextUserId; //ユーザーID

        [SerializeField] Text mTextMoney;//所持ゴールド
        [SerializeField] Text mTextStone;//所持ストーン
		[SerializeField] Text mTextDeadlineStone; //期限付きストーン
		[SerializeField] GameObject DeadLine;
		[SerializeField] Text mTextPlans; // 消去見込日付
		[SerializeField] Text mTextLostPlans; //  消去見込ストーン

        [SerializeField] Text mTextEXPParcent;//経験値P
        [SerializeField] Slider mSliderEXP;//経験値バー
        [SerializeField] Text mTextRank;   //プレイヤー現在ランク
        [SerializeField] Text mTextExp;    //プレイヤー現在経験値
        [SerializeField] Text mTextNextEXP;//ランクアップまでに必要な経験値
        [SerializeField] Text mTextMile;

        //カードレアリティ
        [SerializeField] Text mTextCardRare1;//ノーマル数
        [SerializeField] Text mTextCardRare2;//レア数
        [SerializeField] Text mTextCardRare3;//レジェンド数
        [SerializeField] Text mTextCardRare4;//ゴールド数
        [SerializeField] Text mTextCountLogin;//登録からプレイしている日数

        [SerializeField] GameObject mLimit; // Cash限界
        [SerializeField] Text mBuyCashName; // 他 + "ルビー"

        [SerializeField] GameObject mCaution; // 備考

        [SerializeField] private Text mTextDebugPlayerType;
           
        protected override IEnumerator ScreenStart()
        {
            string scenename = BL.MD.Localize.getText(BL.MD.TEXT.SCENENAME_MENU_USER_INFOMAINTN);

            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, scenename, () =>
            {
                ScreenManager.instance.Back(ScreenName.None);
            });

            ScreenManager.instance.SetHeaderMenu(false);

			// Caution and limit panels show only outside store builds.
			mCaution.SetActive(!Define.IsStore());
			mLimit.SetActive(!Define.IsStore());

			if (Define.IsStore())
			{
				mBuyCashName.text = "■有償ルビー";
			}

			UserData ud = Singleton<UserData>.instance;
            MasterData md = Singleton<MasterData>.instance;

            mTextMoney.text = ud.UpperLimit_Money(ud.gold, ColorType.YELLOW);
            mTextRank.text = ud.level.ToString();

            // Player type 0 leaves the label empty; any other value is shown with its number.
            mTextDebugPlayerType.text = (ud.player_type == 0) ? string.Empty : string.Format("管理者タイプ{0}", ud.player_type);

            // nextExp is the requirement for the current level, and nowExp is progress within that
            // level, taken from total exp minus the level's base exp.
            int nextExp = Singleton<MasterData>.instance.GetRequirePlayerExpByLevel(ud.level);
            int nowExp = ud.exp - md.GetPlayerExpByLevel(ud.level);

            // At or above the configured max rank with no next requirement, the previous level's
            // requirement is used for both values, so the bar reads 100% and remaining reads 0.
            if (Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.MAX_RANK) <= ud.level && nextExp == 0)
            {
                nextExp = Singleton<MasterData>.instance.GetRequirePlayerExpByLevel(ud.level - 1);
                nowExp = nextExp;
            }

            int remExp = nextExp - nowExp;
            // For example, nowExp 30 and nextExp 120 give 25, a slider value of 0.25, and 90
            // remaining.
            int expPercent = (int)((float)nowExp / (float)nextExp * 100.0f);

            mSliderEXP.value = expPercent / 100f;
            mTextEXPParcent.text = string.Format("<color=>{0}</color>%", expPercent.ToString());
            mTextExp.text = string.Format("累計：{0}", ud.exp);
            mTextNextEXP.text = remExp.ToString();
            mTextStone.text = ud.UpperLimit_Ruby(ud.stone, ColorType.YELLOW);
            mTextMile.text = ud.UpperLimit_Medal(ud.chip, ColorType.YELLOW);

            mTextDeadlineStone.text = ud.buy_cash.ToString();

            // Each line counts the user's cards for one rarity, 1 to 4.
            mTextCardRare1.text = ud.userCards.Where(elem => elem.GetRarity() == 1).Count().ToString();
            mTextCardRare2.text = ud.userCards.Where(elem => elem.GetRarity() == 2).Count().ToString();
            mTextCardRare3.text = ud.userCards.Where(elem => elem.GetRarity() == 3).Count().ToString();
            mTextCardRare4.text = ud.userCards.Where(elem => elem.GetRarity() == 4).Count().ToString();

            mTextCountLogin.text = string.Format("{0}日", ud.countLogin);

            if (!Define.IsStore())
            {
                // Only non-store builds refresh the cash limit before it is read below.
                yield return APIManager.instance.APIGetCashLimit();
            }

            // Zero or negative cash hides the expiry block; otherwise it shows the expiry date and
            // the amount that will be lost.
            if (UserData.instance.cashLimit.cash <= 0)
            {
                DeadLine.SetActive(false);
            }
            else
            {
                DeadLine.SetActive(true);
                mTextPlans.text = UserData.instance.cashLimit.limit.ToString("yyyy年MM月dd日");
                mTextLostPlans.text = string.Format("({0}ルビー消失予定です)", UserData.instance.cashLimit.cash);
            }

        }
    }
}
