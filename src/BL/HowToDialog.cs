/*
 * A paged how-to dialog built on ScrollRect. SetUp pops the window in and creates one page and one
 * marker per master-data image. Arrow buttons and horizontal drags tween the page strip by one
 * image width. dontTouch blocks further input until the tween ends. selectimg holds the target
 * index, and page copies it to place the highlight marker through limiter.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace BL
{
    public class HowToDialog : ScrollRect
    {
        [SerializeField]
        private GameObject mHowToBase = default;

        [SerializeField]
        private RectTransform ImageBase = default;

        /// <summary>
        /// Smallest horizontal drag in pixels that counts as a swipe. SetUp replaces 0 with 50.
        /// </summary>
        [SerializeField]
        public float minSwipeDistX;

        private float swipeDistX;

        private float SignValueX;

        private Vector2 startPos;

        private Vector2 endPos;

        /// <summary>
        /// Target page index. The arrow guards keep it within 0 to maxPage-1.
        /// </summary>
        private int selectimg;

        /// <summary>
        /// True while a slide tween runs. Both arrow handlers return early while it is set.
        /// </summary>
        private bool dontTouch;

        /// <summary>
        /// Page step in pixels, taken from a page image's width.
        /// </summary>
        private int interval;
        [SerializeField]
        private Image rhombusnow = default;

        [SerializeField]
        private Transform mRhombuses = default;

        [SerializeField]
        private GameObject Rhombus = default;

        public int page;

        [SerializeField]
        private GameObject mWindow = default;

        [SerializeField]
        private GameObject mCloseButton = default;

        private List<Transform> listRhombus = new List<Transform>();

        /// <summary>
        /// Number of pages. With one page or fewer, both arrows do nothing.
        /// </summary>
        private int maxPage = 1;

        public void SetUp()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
            //ウインドウを出現させる
            RectTransform wRect = mWindow.GetComponent<RectTransform>();
            wRect.localScale = Vector3.zero;
            wRect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);

            listRhombus = new List<Transform>();

            //チュートリアルimg分だけ
            maxPage = Singleton<MasterData>.instance.HowtoImages.Count;
            Singleton<MasterData>.instance.HowtoImages.ForEach(elem =>
            {
                GameObject info = Utility.Instantiate(mHowToBase, (Transform)ImageBase, true);
                info.GetComponent<HowToData>().SetUp(elem.url,elem.title);
                // Each new page overwrites interval, so the width of the last page created is the
                // step for all pages.
                interval = info.GetComponent<HowToData>().GetRawImageWidth();
                GameObject w = Utility.Instantiate(Rhombus, mRhombuses, true);
                listRhombus.Add(w.transform);
            });

            dontTouch = false;
            if (minSwipeDistX == 0)
                minSwipeDistX = 50;
            // The coroutine waits one frame before reading the first marker's position. It needs
            // at least one image, since it indexes listRhombus[0].
            StartCoroutine(RhombusnowUpdate());

            mCloseButton.GetComponent<Button>().onClick.AddListener(() => close());
        }

        /// <summary>
        /// Clamps page to be non-negative and resets it to 0 when selectimg exceeds maxPage. It
        /// then moves the highlight onto that page's marker.
        /// </summary>
        private void limiter()
        {
            if (page < 0)
                page = 0;
            else
            {
                if (maxPage < selectimg)
                {
                    page = 0;
                }
            }
            rhombusnow.transform.position = listRhombus[page].position;
        }

        IEnumerator RhombusnowUpdate()
        {
            yield return null;
            rhombusnow.transform.position = listRhombus[0].position;
        }

        public void RightArrowButton()
        {
            //1枚しかない場合
            if (maxPage <= 1)
                return;
            
            if (selectimg >= maxPage - 1)
                return;
            
            if (dontTouch)
                return;
            dontTouch = true;
            selectimg += 1;
            if (selectimg >= maxPage)
            {
                dontTouch = false;
                return;
            }
            else
                page = selectimg;

            // Example: with interval 600 and the strip at x 0, moving to page 1 tweens it to -600
            // over 0.5 s. On completion the highlight is moved and input is released.
            ImageBase.DOLocalMoveX(ImageBase.localPosition.x - interval, 0.5f).SetEase(Ease.InOutSine).SetDelay(0).OnComplete(() =>
            {
                limiter();
                dontTouch = false;
            });
        }

        public void LeftArrowButton()
        {
            //1枚しかない場合
            if (maxPage <= 1)
                return;

            if (selectimg <= 0)
                return;

            if (dontTouch)
                return;

            dontTouch = true;
            selectimg -= 1;

            if (selectimg <= -1)
            {
                dontTouch = false;
                return;
            }
            else
                page = selectimg;

            // Mirror of the right move: the strip moves by +interval, revealing the previous page.
            ImageBase.DOLocalMoveX(ImageBase.localPosition.x + interval, 0.5f).SetEase(Ease.InOutSine).SetDelay(0).OnComplete(() =>
            {
                limiter();
                dontTouch = false;
            });
        }

        /// <summary>
        /// The base ScrollRect drag handler is not called, so drags only record positions for the
        /// swipe test. StopAllCoroutines stops this component's pending highlight update.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            StopAllCoroutines();
            startPos = Input.mousePosition;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            endPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            swipeDistX = endPos.x - startPos.x;
            // Example: a drag from x 300 to x 200 gives -100. That exceeds 50 in size, so it goes
            // to the next page. A drag to the right goes back a page.
            if (Mathf.Abs(swipeDistX) > minSwipeDistX)
            {
                if (swipeDistX > 0)
                {
                    LeftArrowButton();
                }
                else
                {
                    RightArrowButton();
                }
            }
        }

        public void close()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
            RectTransform wRect = mWindow.GetComponent<RectTransform>();
            // The dialog object is destroyed only after the 0.2 s scale-out finishes.
            wRect.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
