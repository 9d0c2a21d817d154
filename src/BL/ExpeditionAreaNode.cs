/*
 * A selectable expedition area button. SetUp shows the label and banner and enables the button
 * only when isOpen, loads the banner sprite and stores a click callback. A click marks this node
 * as the only selected one among its siblings, then plays the enter sound and runs the callback if
 * one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
public class ExpeditionAreaNode : MonoBehaviour
{
	//! エリアネーム
	[SerializeField] Text mAreaName;
	//! エリア画像
	[SerializeField] Image mImageArea;
	//! 選択
	[SerializeField] GameObject mSelect;
	//! なう
	[SerializeField] GameObject mNew;

	[SerializeField] List<Sprite> listAreaSprite;

	private System.Action action;

	private int areaId = 1;

	[SerializeField] _2dxFX_Shiny_Reflect refrect;

	/// <summary>
	/// ヌる
	/// </summary>
	public void SetUp(int _areaId, string name, string banner, Action _action = null, bool isOpen = false, bool _isEvent = false)
	{
		areaId = _areaId;
		mSelect.SetActive(false);
		mImageArea.gameObject.SetActive(isOpen);
		mAreaName.gameObject.SetActive(isOpen);

		mAreaName.text = name;

		try
		{
			mImageArea.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(banner);
		}
		catch{}

		var button = GetComponent<UnityEngine.UI.Button>();
		if (button != null)
		{
			button.interactable = isOpen;
		}

		action = _action;
	}

	/// <summary>
	/// ボタンなる時の
	/// </summary>
	public void OnNextScreenButton()
	{
		// Clicking the area already stored as selected in UserData leaves the highlights as they
		// are.
		if (UserData.instance.selectExpeditionAreaId != areaId)
		{
			AllSelectClear();
		}

		if (action != null)
		{
			SoundManager.instance.playSe(SE.ENTER);
			action();
		}

	}

	/// <summary>
	/// すべて選択解除
	/// </summary>
	public void AllSelectClear()
	{
		// Every sibling under the same parent must carry this component, because GetComponent is
		// used here without a null check.
		foreach(Transform child in transform.parent) {
			child.GetComponent<ExpeditionAreaNode>().SetSelect(false);
		}
		SetSelect (true);
	}

	/// <summary>
	/// 見せるやつ
	/// </summary>
	public void SetSelect(bool isSelect)
	{
		refrect.enabled = isSelect;
		mSelect.SetActive(isSelect);

	}
}
}
