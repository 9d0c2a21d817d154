/*
 * Runs an endless horizontal banner carousel by tweening scrollBase one interval left or right at
 * a time. SetUp builds the strip with an extra end copy on each side and one indicator per banner,
 * then starts a five-second auto-advance. The arrow methods, the auto loop and the swipe handlers
 * share the dontTouch lock, so only one tween runs at a time. When a tween lands on an end copy,
 * its completion snaps the strip to the real banner at the other end, which makes the loop
 * seamless. selectimg and the first-time flag together feed GetPage.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class LoadingRotation : ScrollRect
    {
        [SerializeField]
        RectTransform scrollBase;
        /// <summary>
        /// Local-unit distance between neighbouring banners. The strip sits at x = -interval *
        /// child index, so with 410, child 1 shows at -410.
        /// </summary>
        public int interval = 410;
        /// <summary>
        /// Overwritten with the banner count in SetUp, so this default only applies before SetUp runs.
        /// </summary>
        int maxPage = 21;
        /// <summary>
        /// Stays true until the first tween completes. Until then selectimg holds its Awake value
        /// 1, which is a child index and not a zero-based banner index.
        /// </summary>
        bool isFisrtTime = true;

        public float minSwipeDistX;
        private float swipeDistX;
        float SignValueX;
        Vector2 startPos;
        Vector2 endPos;
        /// <summary>
        /// After the first move, this is the zero-based index of the shown banner, which is child
        /// selectimg + 1 of scrollBase.
        /// </summary>
        int selectimg;
        /// <summary>
        /// Set while a tween runs, so arrow, auto and swipe input is ignored until the tween
        /// completes.
        /// </summary>
        bool dontTouch;

        [SerializeField]
        private Image rhombusnow;
        [SerializeField]
        private Transform mRhombuses;
        [SerializeField]
        private GameObject Rhombus;
        [SerializeField]
        private GameObject mBanner;
        public int page;
        [SerializeField]
        private Text titlepanel;
        /// <summary>
        /// Raised by an arrow call and cleared when its tween completes. TitleResourceLoad reads it
        /// through CheckSwipe to ignore taps while the strip moves.
        /// </summary>
        bool isSwipe;
        void Awake()
        {
            selectimg = 1;
            page = selectimg;
            // Shows child 1, the first real banner, because SetUp puts the leading end copy at
            // child 0.
            scrollBase.localPosition = Vector3.left * interval * selectimg;
        }
        /// <summary>
        /// Clamps only the public page: a negative value becomes 0, and so does any value once
        /// selectimg exceeds maxPage. selectimg is never changed here.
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
        }

        public void SetUp()
        {
            // Every wrap check below compares against this value, which matches the number of
            // banners created.
            maxPage = Singleton<MasterData>.instance.banners.Count;
            titlepanel.text = string.Format("{0}", "メンバー紹介");
            if (maxPage > 0)
            {
                // Leading end copy at child 0, reached by moving left from the first banner.
                Utility.Instantiate(mBanner, scrollBase, true, string.Empty);
                Singleton<MasterData>.instance.banners.ForEach(elem =>
                {
                    var img = Utility.Instantiate(mBanner, scrollBase, true, string.Empty);
                    var image = img.GetComponent<Image>();
                    if (image == null)
                    {
                        image = img.AddComponent<Image>();
                    }

                    var sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(elem.image);
                    if (sprite != null)
                    {
                        image.sprite = sprite;
                    }

                    img.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Only a screenName that is a defined ScreenName value navigates; any
                        // other value makes the click do nothing.
                        if (Enum.IsDefined(typeof(ScreenName), elem.screenName))
                        {
                            ScreenManager.instance.Replace((ScreenName)elem.screenName, null);
                        }
                    });
                    // One indicator per banner, so the children of mRhombuses line up with banner
                    // indexes.
                    Utility.Instantiate(Rhombus, mRhombuses, true, string.Empty);
                });
                // Trailing end copy at child maxPage + 1, reached by moving right from the last
                // banner.
                Utility.Instantiate(mBanner, scrollBase, true, string.Empty);
            }

            dontTouch = false;
            if (minSwipeDistX == 0) minSwipeDistX = 50;

            StartCoroutine(RhombusnowUpdate());
            StartCoroutine(Auto());
        }
        IEnumerator RhombusnowUpdate()
        {
            // Waits one frame, so the first indicator's position is read after the frame that
            // created it.
            yield return null;
            rhombusnow.transform.position = mRhombuses.GetChild(0).position;
        }
        private IEnumerator Auto(float delay = 5f)
        {
            while (true)
            {
                // Repeats until OnBeginDrag stops all coroutines; nothing in this class restarts
                // the loop.
                yield return new WaitForSeconds(delay);
                RightArrowButton();
                limiter();
            }
        }
        public void RightArrowButton()
        {
            isSwipe = true;
            if (maxPage <= 1) return;
            if (dontTouch) return;
            dontTouch = true;
            // On the first move selectimg stays 1, because as a zero-based index 1 already names
            // the banner the move lands on.
            selectimg = FirstTime() ? selectimg : ++selectimg;
            page = selectimg;
            scrollBase.DOLocalMoveX(scrollBase.localPosition.x - interval, 0.5f)
                .SetEase(Ease.InOutExpo).SetDelay(0f)
                .OnComplete(() =>
                {
                    // Trace with 3 banners: selectimg 2 shows child 3. A move makes it 3 and lands
                    // on child 4, the trailing copy, so selectimg resets to 0 and the strip snaps
                    // to child 1.
                    if (maxPage <= selectimg)
                    {
                        selectimg = 0;
                        scrollBase.localPosition = Vector3.left * interval * (selectimg + 1);
                    }
                    isFisrtTime = false;
                    limiter();
                    dontTouch = false;
                    isSwipe = false;
                });
        }
        public void LeftArrowButton()
        {
            isSwipe = true;
            if (maxPage <= 1) return;
            if (dontTouch) return;
            dontTouch = true;
            selectimg = --selectimg;
            page = selectimg;
            scrollBase.DOLocalMoveX(scrollBase.localPosition.x + interval, 0.5f)
                .SetEase(Ease.InOutExpo).SetDelay(0f)
                .OnComplete(() =>
                {
                    // Both the move from selectimg 0 to -1 and the very first move land on child
                    // 0, the leading copy. With 3 banners, selectimg becomes 2 and the strip snaps
                    // to child 3.
                    if (selectimg <= -1 || FirstTime())
                    {
                        selectimg = maxPage - 1;
                        scrollBase.localPosition = Vector3.left * interval * (selectimg + 1);
                    }
                    isFisrtTime = false;
                    limiter();
                    dontTouch = false;
                    isSwipe = false;
                });
        }
        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Halts auto-advance for good. Base ScrollRect drag handling is not invoked, so the
            // strip moves only through the tweens.
            StopAllCoroutines();
            startPos = Input.mousePosition;
        }
        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            endPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            swipeDistX = endPos.x - startPos.x;
            // With the threshold at 50, a drag from x 300 to 380 gives 80, a rightward swipe that
            // shows the previous banner. A drag from 300 to 330 is ignored.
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

        private bool FirstTime()
        {
            return isFisrtTime;
        }

        public bool CheckSwipe()
        {
            return isSwipe;
        }
        public int GetPage()
        {
            // Before the first move, selectimg is 1 while banner 0 is shown, so 1 is subtracted.
            int p = FirstTime() ? selectimg - 1 : selectimg;
            return p;
        }
    }
}
