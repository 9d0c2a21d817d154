/*
 * Shows a manga viewer dialog: SetUp loads the manga's page sprites through asset bundles, places
 * one Image per page under content, and keeps a loading indicator up until they are all in. The
 * zoom and rotate buttons animate the system transform's scale, size and angle with DOTween
 * sequences that share a 0.25 second duration. isZoom and isRotate record the current state;
 * rotating hides the zoom button, and un-rotating restores whichever scale isZoom records. A
 * missing manga shows an OK dialog that goes back and destroys this dialog.
 */
namespace BL
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using BL.MD;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public class CartoonDialog : MonoBehaviour
	{
        #region SerializeField
        [SerializeField]
        private Transform content;
        [SerializeField]
        private Transform system;
        [SerializeField]
        private GameObject scrollBar;
        [SerializeField]
        private GameObject pageBase;
        [SerializeField]
        private GameObject mScaleButton;

        [SerializeField]
        private Sprite[] scaleIcons;
        #endregion

        private bool isZoom;
        private bool isRotate;
        /// <summary>
        /// Set by the download callback and polled by coSetUp, which clears it again once loading
        /// ends.
        /// </summary>
        private bool isFinishLoaded;

        private const float SECOND_ROTATION = 0.25f;
        private const float DEFAULT_SCALE = 0.7f;
        private const float ZOOM_SCALE = 1.3f;
        private const float ZOOM_SCROLLBAR = 10f;
        /// <summary>
        /// Viewport width stays at 743 in every state; only the height switches between 1024 and
        /// 553.
        /// </summary>
        private const float DEFAULT_WIDTH_VALUE = 743;
        private const float DEFAULT_HEIGHT_VALUE = 1024;
        private const float ZOOM_HEIGHT_VALUE = 553;
        private RectTransform defaultScrollBar;

        public void SetUp(int cartoonId)
        {
            StartCoroutine(coSetUp(cartoonId));
        }
        IEnumerator coSetUp(int cartoonId)
        {
            Manga book = Singleton<MasterData>.instance.GetMangaById(cartoonId);
            if (book == null)
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("マンガ", "存在しないマンガです", "OK",
                    () =>
                    {
                        ScreenManager.instance.Back();
                        Destroy(gameObject);
                    });
                yield break;
            }
            PageDownLoadSet(book);
            ScreenManager.instance.loadingIndicator.StartView(Loading.IndicatorType.Center);
            // Polls once per frame until the download callback sets isFinishLoaded.
            while (!isFinishLoaded)
                yield return null;
            
            isFinishLoaded = false;
            ScreenManager.instance.loadingIndicator.EndView();
        }

        void PageDownLoadSet(Manga book)
        {
            var pageList = new List<string>();
            // Pages are 1-based and zero-padded to three digits: page 7 gives 007, page 42 gives
            // 042, and page 120 stays 120; with path p and id 5, page 7 becomes p5_007. A page
            // count of zero gives an empty list.
            for (var i = 1; i <= book.page; i++)
            {
                var page = i.ToString();
                if (i < 100)
                {
                    if (i < 10)
                    {
                        page = string.Format("00{0}", i);
                    }
                    else
                    {
                        page = string.Format("0{0}", i);
                    }
                }
                var assetPath = string.Format("{0}{1}_{2}", book.path, book.id, page);
                pageList.Add(assetPath);
            };

            StartCoroutine(AssetBundleManger.instance.coListAssetBundleDownload(pageList, () =>
            {
                // Images are added in pageList order, so the on-screen order follows the page
                // numbering.
                foreach (var assetPath in pageList)
                {
                    var image = UnityEngine.Object.Instantiate(pageBase);
                    image.GetComponent<Image>().sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(assetPath);
                    image.transform.SetParent(content, false);
                }
                isFinishLoaded = true;
            }));
        }

        public void onClickRotation()
        {
            SoundManager.instance.playSe(SE.ENTER);
            isRotate = !isRotate;

            if (isRotate)
            {
                mScaleButton.SetActive(false);
                system.transform.localPosition = new Vector3(0f, -10f, 0f);
                // The rotated view uses scale 0.94 (1 minus 0.06) at full height, with the system
                // shifted 10 units down.
                var seq = TransformSequence(1f - 0.06f, DEFAULT_HEIGHT_VALUE);
                seq.Join(system.DORotate(new Vector3(0f, 0f, 90f), SECOND_ROTATION, RotateMode.Fast));
            }
            else
            {
                mScaleButton.SetActive(true);
                system.transform.localPosition = Vector3.zero;
                // Un-rotating restores the scale and height that match the current zoom state.
                if (isZoom)
                {
                    var seq = TransformSequence(ZOOM_SCALE, ZOOM_HEIGHT_VALUE);
                    seq.Join(system.DORotate(Vector3.zero, SECOND_ROTATION, RotateMode.Fast));
                }
                else
                {
                    var seq = TransformSequence(DEFAULT_SCALE, DEFAULT_HEIGHT_VALUE);
                    seq.Join(system.DORotate(Vector3.zero, SECOND_ROTATION, RotateMode.Fast));
                }
            }
        }

		public void OnScaleChange()
        {
            SoundManager.instance.playSe(SE.ENTER);
            isZoom = !isZoom;
			// Zoom scale 1.3 pairs with the shorter 553 height and default 0.7 with 1024;
			// scaleIcons[1] shows while zoomed and [0] otherwise, so the array needs at least two
			// sprites.
			if (isZoom)
			{
				var seq = TransformSequence(ZOOM_SCALE, ZOOM_HEIGHT_VALUE);
                mScaleButton.GetComponent<Image>().sprite = scaleIcons[1];
			}
			else
			{
				var seq = TransformSequence(DEFAULT_SCALE, DEFAULT_HEIGHT_VALUE);
                mScaleButton.GetComponent<Image>().sprite = scaleIcons[0];
			}
        }

		private Sequence TransformSequence(float doScale, float doHeight)
		{
            // Scale and sizeDelta tweens start together; callers Join a rotation onto the returned
            // sequence so all three play in parallel.
            var seq = DOTween.Sequence();
            RectTransform viewPort = system.GetComponent<RectTransform>();
			seq.Append(system.DOScale(doScale, SECOND_ROTATION));
            seq.Join(DOTween.To(() => viewPort.sizeDelta, delta => viewPort.sizeDelta = delta, new Vector2(DEFAULT_WIDTH_VALUE, doHeight), SECOND_ROTATION));
			return seq;
		}

		public void OnClose()
		{
            SoundManager.instance.playSe(SE.CANCEL);
            Destroy(gameObject);
		}
	}
}
