// What the raid and expedition prefabs held beyond the fill rule:
// - raid top: each view holds its list (stages, point rewards, ranking rewards); the list templates start hidden;
//   reward item templates hold an "Item" image and a "Text" count; the ranking node has four place sprites and its
//   rank texts inside the panels the code shows; the point node has its blinking effect and its limit text in its badge;
// - raid battle: five partners, eleven effect templates, the digit images of the damage numbers (battle and cut-in);
// - expedition: the screen's parts inside their panels (stage select, team select), hidden templates, the entries'
//   and team slots' prefab-wired buttons (PrefabButton), the partner images of the departure and return animations, the
//   result dialog's card template (five rarity stars) and three result sprites (also Home's), the member dialog's
//   card template, and the card list's entry templates (as the card lists hold them).
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool raidHolds =
            Hold<QuestRaidBattleSelect>(s =>
            {
                Inside(s, "mViewStage:mViewStageContents", "mViewPointReward:mPointRewordContents", "mViewRankingReward:mEventRankingContents");
                ItemSlot((GameObject)Get(((GameObject)Get(s, "mPlayerRanking")).GetComponent<PlayerRanking>(), "mItem"));
                var ranking = ((GameObject)Get(s, "mEventRankingRewardNode")).GetComponent<EventRankingRewardNode>();
                ItemSlot((GameObject)Get(ranking, "mItem"));
                Inside(ranking, "mRankRange:mTextRankMin", "mRankRange:mTextRankMax");
                ((GameObject)Get(ranking, "mRankRange")).SetActive(false);
                ((Component)Get(ranking, "mTextRank")).gameObject.SetActive(false);
                Set(ranking, "mSpriteRanking", Enumerable.Range(1, 4).Select(i => Sprite.Create(new Texture2D(1, 1) { name = "ranking_" + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToArray());
                var point = ((GameObject)Get(s, "mEventPointRewardNode")).GetComponent<EventPointRewardNode>();
                ItemSlot((GameObject)Get(point, "mItem"));
                Inside(point, "mLimit:mTextLimit");
                Set(point, "mGradientColor", ((Component)point).gameObject.AddComponent<UiEffect.GradientColor>());
                foreach (var name in new[] { "mBattleSelect", "mEventPointRewardNode", "mEventRankingRewardNode", "mBpIcon" }) ((GameObject)Get(s, name)).SetActive(false);
            })
            && Hold<QuestRaidBattle>(b =>
            {
                var players = (List<QuestRaidCharacter>)Get(b, "mPlayer");
                if (players.Count > 0) return;
                for (int i = 0; i < 5; i++)
                {
                    var player = new GameObject("Player" + i).AddComponent<QuestRaidCharacter>();
                    player.transform.SetParent(b.transform, false);
                    Engine.Fill(player.gameObject);
                    players.Add(player);
                }
                Set(b, "mEffect", Enumerable.Range(0, 11).Select(i => Engine.Template("Effect" + i)).ToArray());
                Digits(((GameObject)Get(b, "mTextDamageNumber")).GetComponent<TextDamageNumber>());
                var cutin = ((GameObject)Get(b, "mCharacterCutin")).GetComponent<RaidCharacterCutin>();
                foreach (var name in new[] { "1", "2", "3", "4", "5", "Total" }) Digits((TextDamageNumber)Get(cutin, "mTextDamageNumber" + name));
            })
            && Hold<QuestExpeditionAreaSelect>(s =>
            {
                Inside(s, "StageSelect:mAreaName", "mAreaName:mTextAreaName", "StageSelect:mContentArea", "StageSelect:mContentStage", "TeamSelect:TeamSelectContent");
                ((Component)Get(s, "ExpeditionResultDialog")).gameObject.SetActive(false);
                PrefabButton.Wire((GameObject)Get(s, "mExpeditionAreaNode"), "ExpeditionAreaNode.OnNextScreenButton");
                PrefabButton.Wire((GameObject)Get(s, "mExpeditionSelectNode"), "ExpeditionSelectNode.OnNextScreenButton");
                var team = ((GameObject)Get(s, "ExpeditionTeamSelect")).GetComponent<ExpeditionTeamSelect>();
                PrefabButton.Wire((GameObject)Get(team, "mNotSelect"), "ExpeditionTeamSelect.OnClickSelect");
                var back = new GameObject("ReturnButton");
                back.transform.SetParent(((GameObject)Get(team, "mSelected")).transform, false);
                PrefabButton.Wire(back, "ExpeditionTeamSelect.OnClickReturn");
                Charas((GameObject)Get(s, "mExplorationStartingAnimation"));
                RaidCardStars((GameObject)Get(Get(s, "mMemberSelectDialog"), "imageBase"));
                ResultDialog((ExpeditionResultDialog)Get(s, "ExpeditionResultDialog"));
                foreach (var name in new[] { "mExpeditionAreaNode", "mExpeditionSelectNode", "ExpeditionTeamSelect" }) ((GameObject)Get(s, name)).SetActive(false);
            })
            && Hold<Home>(home => ResultDialog((ExpeditionResultDialog)Get(home, "ExpeditionResultDialog")))
            && Hold<QuestExpeditionPossessionCharaList>(s => { CharaPart<CardListIconVertical>(s, "mChara"); CharaPart<UserCardDetail>(s, "mUserCardDetail"); });

        /// <summary>Puts parts the fill rule made side by side inside the panel that held them ("panel:part", both fields of owner).</summary>
        static void Inside(Component owner, params string[] pairs)
        {
            foreach (var pair in pairs)
            {
                var part = Get(owner, pair.Split(':')[1]);
                var panel = Get(owner, pair.Split(':')[0]);
                (part is GameObject ? ((GameObject)part).transform : ((Component)part).transform)
                    .SetParent(panel is GameObject ? ((GameObject)panel).transform : ((Component)panel).transform, false);
            }
        }

        /// <summary>The expedition result dialog as its prefab held it (the expedition screen's and Home's).</summary>
        static void ResultDialog(ExpeditionResultDialog dialog)
        {
            RaidCardStars((GameObject)Get(dialog, "imageBase"));
            Set(dialog, "mListResult", new[] { "failure", "return", "success" }.Select(n => Sprite.Create(new Texture2D(1, 1) { name = "result_" + n }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList());
            Charas((GameObject)Get(dialog, "mExplorationReturnAnimation"));
        }

        /// <summary>A card template as the dialogs held it: hidden, with five rarity stars.</summary>
        static void RaidCardStars(GameObject template)
        {
            var card = template.GetComponent<ImageBaseCard>();
            Set(card, "mRare", Enumerable.Range(1, 5).Select(i => { var star = new GameObject("rare" + i).AddComponent<Image>(); star.transform.SetParent(card.transform, false); return star; }).ToArray());
            template.SetActive(false);
        }

        /// <summary>A departure or return animation as its prefab held it: the two partners' images "Chara/01" and "Chara/02".</summary>
        static void Charas(GameObject animation)
        {
            if (animation.transform.Find("Chara") != null) return;
            var charas = new GameObject("Chara");
            charas.transform.SetParent(animation.transform, false);
            foreach (var name in new[] { "01", "02" }) new GameObject(name).AddComponent<Image>().transform.SetParent(charas.transform, false);
        }

        /// <summary>A damage number as its prefab held it: one image per digit (ones first), up to ten digits.</summary>
        static void Digits(TextDamageNumber number)
        {
            var digits = (List<Image>)Get(number, "NumImageList");
            if (digits.Count > 0) return;
            for (int i = 0; i < 10; i++)
            {
                var digit = new GameObject("Digit" + i).AddComponent<Image>();
                digit.transform.SetParent(number.transform, false);
                digits.Add(digit);
            }
        }

        /// <summary>An item template as the prefabs held it: an "Item" image and a "Text" count under it.</summary>
        static void ItemSlot(GameObject item)
        {
            if (item.transform.Find("Item") != null) return;
            new GameObject("Item").AddComponent<Image>().transform.SetParent(item.transform, false);
            new GameObject("Text").AddComponent<Text>().transform.SetParent(item.transform, false);
        }
    }
}
