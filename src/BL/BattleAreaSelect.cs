/*
 * Fills in one entry of an area list (name, banner, "new" badge) and, when the entry is tapped,
 * records its area as the selected normal or event area in UserData. It then highlights this entry
 * among its siblings and runs the callback given at setup. SetBattleAreaSelect must run before
 * either tap handler, since it sets the area id, the event flag and the callback they read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BL;

namespace BL
{
	public class BattleAreaSelect : MonoBehaviour {

		[SerializeField]
		private Text mAreaName;
		[SerializeField]
		private Image mImageArea;
		[SerializeField]
		private GameObject mSelect;
		[SerializeField]
		private GameObject mNew;
		[SerializeField]
		private _2dxFX_Shiny_Reflect refrect;
		private int areaId = 1;

		private bool isEvent = false;
		private System.Action action;

		public void SetBattleAreaSelect(int _areaId, string name, string banner, System.Action _action = null, bool isOpen = false, bool _isEvent = false ) {

			// The root Image is hidden while the entry's fields are filled and shown again once
			// the badge state is set.
			Image image =  this.GetComponent<Image>() ;
			image.enabled = false;
			areaId = _areaId;
			isEvent = _isEvent;
			mSelect.SetActive (false);
			mImageArea.gameObject.SetActive (isOpen);
			mAreaName.gameObject.SetActive (isOpen);
			mAreaName.text = name;
			// Any exception from loading the banner is ignored, so the Image keeps whatever sprite
			// it already had.
			try {
				mImageArea.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle (banner);
			} catch {
			}

			// The "new" badge can only appear on an open area, and the lookup uses the EVENT or
			// NORMAL area type depending on isEvent.
			if (isOpen) {
				if (Singleton<UserData>.instance.IsAreaNew (areaId, isEvent?MD.AreaType.EVENT:MD.AreaType.NORMAL )) {
					mNew.SetActive (true);
				} else {
					mNew.SetActive (false);
				}
			} else {
				mNew.SetActive (false);
			}
			image.enabled = true;

			action = _action;
		}

		/// <summary>
		/// Normal and event selections are stored in separate UserData fields. The highlight is
		/// redrawn only when the stored id changes, and the enter sound plays only when a callback
		/// exists.
		/// </summary>
		public void OnNextScreenButton () {
			if (!isEvent) {
				if (Singleton<UserData>.instance.selectAreaId != areaId) {
					AllSelectClear ();
				}
				Singleton<UserData>.instance.selectAreaId = areaId;
			} else {
				if (Singleton<UserData>.instance.selectEventAreaId != areaId) {
					AllSelectClear ();
				}
				Singleton<UserData>.instance.selectEventAreaId = areaId;
			}

			if(action != null)
			{
				SoundManager.instance.playSe (SE.ENTER, 0, false);
				action.Invoke();
			}
		}
        /// <summary>
        /// Does the same as OnNextScreenButton but plays no sound.
        /// </summary>
        public void ViewStage()
        {
			if (!isEvent) {
				if (Singleton<UserData>.instance.selectAreaId != areaId) {
					AllSelectClear ();
				}
				Singleton<UserData>.instance.selectAreaId = areaId;
			} else {
				if (Singleton<UserData>.instance.selectEventAreaId != areaId) {
					AllSelectClear ();
				}
				Singleton<UserData>.instance.selectEventAreaId = areaId;
			}

			if (action != null) {
                action.Invoke();
            }
        }
        /// <summary>
        /// Assumes every child of the parent has a BattleAreaSelect. All of them, this one
        /// included, are deselected first, so only this entry ends up highlighted.
        /// </summary>
        public void AllSelectClear()
        {
            foreach (Transform tr in this.transform.parent)
            {
                tr.GetComponent<BattleAreaSelect>().SetSelect(false);
            }
            SetSelect(true);
        }

        /// <summary>
        /// The shine effect and the selection frame are always switched together.
        /// </summary>
        public void SetSelect(bool isSelect)
        {
            refrect.enabled = isSelect;
            mSelect.SetActive(isSelect );
        }
    }

}
