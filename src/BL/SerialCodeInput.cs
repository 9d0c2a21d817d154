namespace BL
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	using MD = BL.MD;

    public class SerialCodeInput : ScreenBase
    {
		#region SerializeField
		[SerializeField]
		public InputField inputfield;
		public GameObject successDialog;
		public GameObject failedDialog;
		[SerializeField]
		private GameObject DialogTemplate;
		[SerializeField]
		private GameObject mAlert;//エラー確認
		#endregion

		/// <summary>
		/// The template is hidden so that only the clones made in coPinCode appear.
		/// </summary>
		protected override IEnumerator ScreenStart()
		{
			var menuname = "シリアルコード入力";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, menuname, () =>
				{
					ScreenManager.instance.Back();
				},false);

			DialogTemplate.SetActive(false);
			ScreenManager.instance.SetHeaderMenu(false);
			yield break;
		}

		public void OnClickInputCode()
		{
			StartCoroutine(coPinCode());
		}
		IEnumerator coPinCode()
		{
			Debug.Log("input:" + inputfield.text);

			// The result dialog is built only after this request finishes, so it shows
			// serialCodeItems as they stand at that point; a refused code leaves them unset.
			Singleton<OtherData>.instance.serialCodeItems = null;
			yield return APIManager.instance.APIPinCode(inputfield.text);
			if (Singleton<OtherData>.instance.serialCodeItems == null)
				yield break;

			// The clone goes under the front layer.
			var go = Utility.Instantiate(DialogTemplate,ScreenManager.instance.GetFront().transform, true);
			var diaologTemplate = go.GetComponent<ResultDialog>();
			diaologTemplate.SetBonus("成功", Singleton<OtherData>.instance.serialCodeItems);
		}
    }
}
