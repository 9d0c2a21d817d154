/*
 * Builds a dialog listing materials with the player's owned count for each. One SetUp overload
 * lists every master item whose type is in a given list; the other lists the distinct items named
 * by a set of drop entries. Both clone a template row per item, wire the cancel button and grow
 * the panel from zero scale. closeAction shrinks the panel, runs the caller's callback and
 * destroys the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;
using DG.Tweening;
using System.Collections.Generic;

namespace BL
{
  public class ItemDialog : MonoBehaviour
  {
    [SerializeField]
    private Image baseImage;
    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Transform mContents;
    [SerializeField]
    private GameObject mBaseItem;
    [SerializeField]
    private Text mTextTitle;
    [SerializeField]
    private Image mImageBG;
    /// <summary>
    /// setup
    /// </summary>
    public void SetUp(List<Item.Type> typeList, Action cancelAction)
    {
      mTextTitle.text = "所持素材一覧";
      SoundManager.instance.playSe(SE.WINDOW_OPEN);
      for (int i = 0; i < MasterData.instance.items.Count; i++)
      {
        if (typeList.Contains(MasterData.instance.items[i].type))
        {
          GameObject itemNode = Utility.Instantiate(mBaseItem, mContents, true);
          itemNode.transform.Find("TextTitle").GetComponent<Text>().text = MasterData.instance.items[i].name;
          // Stays 0 when the player holds none; if several user entries match, the last one in
          // userItems wins.
          int lastItemNum = 0;
          foreach (UserItem uItem in UserData.instance.userItems)
          {
            //持ってないアイテムは0を反映
            if (uItem.masterItem != null && MasterData.instance.items[i].id == uItem.masterItem.id)
            {
              lastItemNum = uItem.num;
            }
          }
          // The displayed count is passed through UserData.UpperLimit_Item instead of showing the
          // stored number directly.
          itemNode.transform.Find("TextNum").GetComponent<Text>().text = string.Format("×{0}", UserData.instance.UpperLimit_Item(lastItemNum));

          Sprite tmpIcon = AssetBundleManger.instance.GetSpriteFromAssetBundle(MasterData.instance.items[i].image);
          // Without a sprite the row keeps the template's icon.
          if (tmpIcon != null)
          {
            itemNode.transform.Find("ImageIcon").GetComponent<Image>().sprite = tmpIcon;
          }
        }
      }
      // Cancel plays its sound and hands the caller's callback to closeAction, which runs it only
      // after the shrink animation has finished.
      cancelButton.onClick.AddListener(() =>
      {
        SoundManager.instance.playSe(SE.CANCEL);
        closeAction(cancelAction);
      });

      // 拡大
      var scale = baseImage.GetComponent<RectTransform>();
      // The tween reads its start value when it begins playing, so zeroing the scale right after
      // still makes the panel grow from 0 to 1 over 0.2 seconds.
      scale.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
      scale.localScale = Vector3.zero;
    }

    /// <summary>
    /// setup
    /// </summary>
    public void SetUp(List<DropItem> listDropItem, Action cancelAction)
    {
      mTextTitle.text = "ドロップ素材一覧";
      // Unlike the owned-items list, this view centres the panel and dims the background to
      // half-transparent black.
      baseImage.transform.localPosition = Vector3.zero;
      mImageBG.color = new Color(0, 0, 0, 0.5f);
      SoundManager.instance.playSe(SE.WINDOW_OPEN);
      // Holds the master ids already shown, because drop entries for several stages may name the
      // same item; for example, item ids 5, 7, 5 give two rows.
      List<int> listItemIdCache = new List<int>();
      foreach (DropItem _item in listDropItem)
      {
        Item _mItem = MasterData.instance.GetItemById(_item.m_item_id);
        // A drop entry whose item id has no master record gets no row.
        if (_mItem == null)
        {
          continue;
        }
        if (listItemIdCache.Contains(_mItem.id))
        {
          continue;
        }
        listItemIdCache.Add(_mItem.id);
        GameObject itemNode = Utility.Instantiate(mBaseItem, mContents, true);
        itemNode.transform.Find("TextTitle").GetComponent<Text>().text = _mItem.name;
        int lastItemNum = 0;
        foreach (UserItem uItem in UserData.instance.userItems)
        {
          //持ってないアイテムは0を反映
          if (uItem.masterItem != null && _mItem.id == uItem.masterItem.id)
          {
            lastItemNum = uItem.num;
          }
        }
        itemNode.transform.Find("TextNum").GetComponent<Text>().text = string.Format("×{0}", UserData.instance.UpperLimit_Item(lastItemNum));

        Sprite tmpIcon = AssetBundleManger.instance.GetSpriteFromAssetBundle(_mItem.image);
        if (tmpIcon != null)
        {
          itemNode.transform.Find("ImageIcon").GetComponent<Image>().sprite = tmpIcon;
        }
      }

      cancelButton.onClick.AddListener(() =>
      {
        SoundManager.instance.playSe(SE.CANCEL);
        closeAction(cancelAction);
      });

      // 拡大
      var scale = baseImage.GetComponent<RectTransform>();
      scale.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
      scale.localScale = Vector3.zero;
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
        // The callback runs before Destroy, while the dialog object still exists; a null callback
        // just closes the dialog.
        if (action != null)
        {
          action();
        }
        Destroy(gameObject);
      });
    }
  }
}
