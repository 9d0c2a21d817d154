/*
 * Shows where missing materials can be obtained. For each missing item it walks that item's drop
 * entries and keeps stages of NORMAL or TIME type that UserData reports as viewable. For each kept
 * stage it adds a row naming the area, block and stage, with the item's icon. Tapping a row closes
 * the dialog and moves to the matching quest selection screen; cancel only closes. Opening and
 * closing use the same grow and shrink tweens as the item dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;
using System.Collections.Generic;
using DG.Tweening;

namespace BL
{
  public class MissingItemDialog : MonoBehaviour
  {
    [SerializeField]
    private Image baseImage;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button okButton;

    [SerializeField]
    private Transform mContents;
    [SerializeField]
    private GameObject mBaseItem;
    [SerializeField]
    private Text mTextNonArea;

    /// <summary>
    /// Last stage, area and block that produced a row, used to drop a repeat of the row just added.
    /// </summary>
    BattleStage stage_old = null;
    BattleArea area_old = null;
    BattleBlock block_old = null;
    private int count = 0;

    /// <summary>
    /// setup
    /// </summary>
    public void SetUp(List<Item> missingItems, Action cancelAction = null)
    {
      cancelButton.onClick.AddListener(() =>
      {
        SoundManager.instance.playSe(SE.CANCEL);
        closeAction(cancelAction);
      });

      SoundManager.instance.playSe(SE.WINDOW_OPEN);

      for (int i = 0; i < missingItems.Count; i++)
      {

        foreach (DropItem dropItem in MasterData.instance.GetDropItemListByItemId(missingItems[i].id))
        {
          int stageId = dropItem.m_battle_stage_id;
          BattleStage stage = MasterData.instance.GetBattleStageById(stageId);

          if (stage != null)
          {
            if (stage.type == AreaType.NORMAL || stage.type == AreaType.TIME)
            {
              //マスってないステージはリストから除外
              if (stage.type == AreaType.NORMAL && !UserData.instance.IsStageView(stage.areaId, stage.blockId, stage.id, AreaType.NORMAL))
              {
                continue;
              }
              //マスってないステージはリストから除外
              if (stage.type == AreaType.TIME && !UserData.instance.IsStageView(stage.areaId, stage.blockId, stage.id, AreaType.TIME))
              {
                continue;
              }

              // The repeat check that follows compares only with the previous row; for example,
              // stages A, A, B, A yield rows A, B, A.
              BattleArea area = MasterData.instance.GetBattleAreaById(stage.areaId);
              BattleBlock block = MasterData.instance.GetBattleBlockById(stage.blockId);

              //同じステージだったら
              if (area_old == area && block_old == block && stage_old == stage)
                continue;

              // A stage whose area or block is missing from master data gets no row and leaves the
              // cache unchanged.
              if (area != null && block != null)
              {
                // The notice is hidden once any row exists; if nothing qualifies, it keeps its
                // prefab state.
                mTextNonArea.gameObject.SetActive(false);
                //アイテムを生成
                GameObject itemNode = Utility.Instantiate(mBaseItem, mContents, true);
                itemNode.transform.Find("TextTitle").GetComponent<Text>().text = area.name + " " + block.name + " " + stage.name;
                // The icon is the missing item's own image, so every row for one item shows the
                // same icon.
                Sprite tmpIcon = AssetBundleManger.instance.GetSpriteFromAssetBundle(missingItems[i].image);
                if (tmpIcon != null)
                {
                  itemNode.transform.Find("ImageIcon").GetComponent<Image>().sprite = tmpIcon;
                }


                //クエストならエリア・ブロック・ステージへ
                if (stage.type == AreaType.NORMAL)
                {
                  itemNode.GetComponent<Button>().onClick.AddListener(() =>
                  {
                    // Area and block are written to UserData before the screen change; stage is
                    // declared inside the loop, so each row's listener keeps its own stage.
                    UserData.instance.selectAreaId = stage.areaId;
                    UserData.instance.selectBlockId = stage.blockId;
                    // closeAction only starts the 0.2 second shrink, so Next runs at once and
                    // cancelAction fires after the new screen has been requested.
                    closeAction(cancelAction);
                    ScreenManager.instance.Next(ScreenName.QuestBattleSelect);
                  });
                }
                else
                //時間制クエストならクエスト画面に飛ぶだけで問題ないはず
                {
                  itemNode.GetComponent<Button>().onClick.AddListener(() =>
                  {
                    closeAction(cancelAction);
                    ScreenManager.instance.Next(ScreenName.QuestTimeBattleSelect);
                  });
                }

                //ステージをキャッシュ
                stage_old = stage;
                area_old = area;
                block_old = block;
              }
            }
          }
        }
      }

      // 拡大
      var scale = baseImage.GetComponent<RectTransform>();
      scale.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
      scale.localScale = Vector3.zero;
      count = 0;
    }

    /// <summary>
    /// Closes the dialog action.
    /// </summary>
    /// <param name="action">Action.</param>
    private void closeAction(Action action)
    {
      var scale = baseImage.GetComponent<RectTransform>();
      // 縮小
      scale.
      DOScale(Vector3.zero, 0.2f).
      SetEase(Define.EASE_IN).
      OnComplete(() =>
      {
        if (action != null)
        {
          action();
        }
        Destroy(gameObject);
      });
    }
  }
}
