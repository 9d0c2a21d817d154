/*
 * Runs a horizontal, looping banner carousel with a diamond-shaped page marker. SetUp builds one
 * banner and one diamond per master-data entry. It also adds a copy of the last banner before them
 * and a copy of the first banner after them, then starts a coroutine that steps the carousel every
 * few seconds. The arrow methods, swipes and auto steps share selectimg, page and the dontTouch
 * lock. Each move tweens scrollBase by interval, and at either end the strip first snaps onto a
 * copy so the wrap looks continuous. limiter then moves the marker to the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
namespace BL
{
    public class BannerScrollRotation : ScrollRect
    {
        /// <summary>
        /// The arrow methods treat a local x of -interval * k on this transform as showing banner
        /// k.
        /// </summary>
        [SerializeField]
        private RectTransform scrollBase;
        public float minSwipeDistX;
        private float swipeDistX;
        private float SignValueX;
        private Vector2 startPos;
        private Vector2 endPos;
        /// <summary>
        /// Index of the banner being moved to, kept in 0..maxPage-1 by the arrow methods; page is
        /// set from it before each slide.
        /// </summary>
        private int selectimg;
        /// <summary>
        /// Set while a slide tween runs, so arrow presses, swipes and auto steps are ignored until
        /// the tween's OnComplete clears it.
        /// </summary>
        private bool dontTouch;
        [SerializeField] Image rhombusnow;//宝石ひし形
        [SerializeField] Transform mRhombuses;//宝石ひし形の並び
        [SerializeField] GameObject Rhombus;//宝石ひし形

        [SerializeField] GameObject mBanner;
        List<Transform> listRhombus = new List<Transform>();//コンポジットのひし形
        /// <summary>
        /// Width of one banner step in local units; every tween and every wrap snap moves
        /// scrollBase by a multiple of it.
        /// </summary>
        public int interval = 410;

        List<string> listBanner = new List<string>();
        public int page;

        int maxPage = 1;

        Coroutine autoCoroutine;

        /// <summary>
        /// Keeps page in range before it indexes listRhombus, falling back to 0 when page is
        /// negative or selectimg is past maxPage, then puts the current-page marker over that
        /// page's diamond.
        /// </summary>
        void limiter()
        {
            if (page < 0)
            {
                page = 0;
            }
            else if (maxPage < selectimg)
            {
                page = 0;
            }
            rhombusnow.transform.position = listRhombus[page].position;
        }

        /// <summary>
        /// Must run before any arrow call or swipe because it fills listRhombus and maxPage; with
        /// no banners maxPage is 0 and both arrow methods return at once.
        /// </summary>
        public void SetUp()
        {
            listRhombus = new List<Transform>();
            listBanner = new List<string>();
            maxPage = MasterData.instance.banners.Count;
            if (maxPage > 0)
            {
                // Created before the loop so it is the first child of scrollBase; it later gets
                // the last banner's image and is the copy RightArrowButton snaps onto before
                // sliding to banner 0.
                GameObject endImage = Utility.Instantiate(mBanner, scrollBase, true, string.Empty);
         

                MasterData.instance.banners.ForEach(elem =>
                {

                    GameObject tmp = Utility.Instantiate(mBanner, scrollBase, true, string.Empty);

                    RawImage image = tmp.GetComponent<RawImage>();
                    if (image == null)
                    {
                        image = tmp.AddComponent<RawImage>();
                    }

                    StartCoroutine(Utility.SetRawImage(image, elem.image));

                    listBanner.Add(elem.image);

                    // Each listener captures its own elem, so a click opens that banner's screen;
                    // screen names not defined in ScreenName do nothing.
                    tmp.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // HPのゲームへの誘導ボタンの行き先
                        if (Enum.IsDefined(typeof(ScreenName), elem.screenName))
                        {
                            UserData.instance.bannerScreenId = elem.screenId;   // 前往画面のIDをindexにして再度webView呼び出し

                            ScreenManager.instance.Replace(elem.screenName);
                        }
                    });
                    // One diamond per banner, so listRhombus[i] lines up with banner i.
                    GameObject tmp2 = Utility.Instantiate(Rhombus, mRhombuses, true, string.Empty);
                    listRhombus.Add(tmp2.transform);

                });

                // Created after the loop so it follows the last banner; it shows banner 0 and is
                // the copy LeftArrowButton snaps onto before sliding to the last banner.
                GameObject firstImage = Utility.Instantiate(mBanner, scrollBase, true, string.Empty);//始めと終わりに同じ画像を配置
                StartCoroutine(Utility.SetRawImage(firstImage.GetComponent<RawImage>(), listBanner[0]));
                StartCoroutine(Utility.SetRawImage(endImage.GetComponent<RawImage>(), listBanner[maxPage - 1]));
            }
            dontTouch = false;

            // An unset threshold of 0 becomes 50 screen pixels, the unit of Input.mousePosition
            // used in OnEndDrag.
            if (minSwipeDistX == 0)
            {
                minSwipeDistX = 50;
            }

            StartCoroutine(RhombusnowUpdate());
            autoCoroutine = StartCoroutine(Auto());
        }

        /// <summary>
        /// Waits one frame before reading the first diamond's position, so the read happens after
        /// the frame in which the diamonds were created.
        /// </summary>
        IEnumerator RhombusnowUpdate()
        {
            yield return null;
            rhombusnow.transform.position = listRhombus[0].position;
        }

        /// <summary>
        /// Loops until a drag stops it, waiting delay seconds before each step right; limiter runs
        /// before the slide finishes, so the marker moves at the start of the step.
        /// </summary>
        IEnumerator Auto(float delay = 5.0f)//自動変更
        {
            while (true)
            {
                yield return new WaitForSeconds(delay);
                RightArrowButton();
                limiter();
            }
        }

        public void RightArrowButton()
        {
            if (maxPage <= 1)
                return;

            if (dontTouch == true)
            {
                return;
            }

            dontTouch = true;
            selectimg += 1;

            // Example with three banners and interval 410: from index 2 at x = -820 the index
            // wraps to 0, the strip snaps to x = 410 (the copy of banner 2 placed first) and then
            // slides to x = 0, showing banner 0.
            if (selectimg >= maxPage)
            {
                selectimg = 0;
                // The whole vector is replaced, so the snap also sets y and z of localPosition to
                // 0.
                scrollBase.localPosition = Vector3.left * interval * (selectimg - 1);
            }

            page = selectimg;

            scrollBase.DOLocalMoveX(scrollBase.localPosition.x - interval, 0.5f)
            .SetEase(Ease.InOutExpo).SetDelay(0).OnComplete(() =>
            {
                limiter();
                dontTouch = false;
            });
        }

        public void LeftArrowButton()
        {
            if (maxPage <= 1)
                return;

            if (dontTouch == true)
            {
                return;
            }
            dontTouch = true;
            selectimg -= 1;
            // Mirror of the right wrap: with three banners, from index 0 the index becomes 2, the
            // strip snaps to x = -1230 (the copy of banner 0 placed last) and slides to x = -820,
            // showing banner 2.
            if (selectimg <= -1)
            {
                selectimg = maxPage - 1;
                scrollBase.localPosition = Vector3.left * interval * (selectimg + 1);
            }

            page = selectimg;
            scrollBase.DOLocalMoveX(scrollBase.localPosition.x + interval, 0.5f)
            .SetEase(Ease.InOutExpo).SetDelay(0).OnComplete(() =>
            {
                limiter();
                dontTouch = false;
            });

        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Dragging halts the auto-rotation. It restarts only after a swipe
            // longer than minSwipeDistX, so a short drag leaves the carousel still.
            if (autoCoroutine != null)
            {
                StopCoroutine(autoCoroutine);
                autoCoroutine = null;
            }
            startPos = Input.mousePosition;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            endPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            // Positive when the pointer moved right, which shows the previous banner; negative
            // shows the next one.
            swipeDistX = endPos.x - startPos.x;

            if (Mathf.Abs(swipeDistX) > minSwipeDistX)
            {
                float time = 5.0f;
                if (swipeDistX > 0)//左
                {
                    LeftArrowButton();
                    time = 5.0f;

                }
                else//右
                {
                    RightArrowButton();
                    time = 5.0f;

                }
                if (autoCoroutine != null)
                {
                    StopCoroutine(autoCoroutine);
                }
                // Replaces any running auto coroutine, so the next automatic step comes five
                // seconds after the swipe.
                autoCoroutine = StartCoroutine(Auto(time));
            }
        }
    }
}
