/*
 * Base component for a horizontally sliding image strip driven by arrow calls or a pointer swipe.
 * The strip's x is kept at -interval × selectimg. Each arrow tweens one interval and holds
 * dontTouch until the tween ends. With isLoop (the default), moves past either end jump the strip
 * and index so sliding continues. OnDown must precede onUp so startPos is current.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SwipeDetector : MonoBehaviour
{
    [SerializeField]
    protected RectTransform scrollBase = default;

    /// <summary>
    /// Not serialized, so it starts at 0, and Start turns that into 50.
    /// </summary>
    protected float minSwipeDistX;

    protected float swipeDistX;

    protected float SignValueX;

    protected Vector2 startPos;

    protected Vector2 endPos;

    protected int selectimg;

    protected bool dontTouch;

    protected List<Image> imgs = new List<Image>();

    protected int Min;

    protected int Max;

    protected int interval;

    /// <summary>
    /// When false, the arrows stop at indices 0 and Max-1 instead of wrapping.
    /// </summary>
    protected bool isLoop = true;

    public void Start()
    {
        dontTouch = false;
        if (minSwipeDistX == 0)
            minSwipeDistX = 50;
    }

    public virtual void RightArrowButton()
    {
        if (dontTouch)
            return;

        if (!isLoop)
        {
            if (selectimg >= Max - 1)
                return;
        }

        dontTouch = true;
        selectimg += 1;
        // When wrapping past the end, the strip jumps back to position 0 and then tweens one more
        // interval. This assumes the strip's layout supports that extra step.
        if (selectimg > Max)
        {
            // Example: with Max 3 and interval 600, a step from index 3 gives 4. The index becomes
            // 1, the strip snaps to x 0, and the tween ends at -600, which is index 1's position.
            selectimg = 1;
            scrollBase.localPosition = Vector3.left * interval * (selectimg - 1);
        }
        scrollBase.DOLocalMoveX(scrollBase.localPosition.x - interval, 0.5f).SetEase(Ease.InOutSine).SetDelay(0).OnComplete(() =>
        {
            dontTouch = false;
        });
    }

    public virtual void LeftArrowButton()
    {
        if (dontTouch)
            return;

        if (!isLoop)
        {
            if (selectimg <= 0)
                return;
        }

        dontTouch = true;
        selectimg -= 1;

        // Example: with Max 3, index 0 steps to -1 and the strip tweens to +600. The next step
        // gives -2, so the index becomes 1. The strip snaps to -1200 and tweens to -600, which is
        // index 1's position.
        if (selectimg < -1)
        {
            selectimg = Max - 2;
            scrollBase.localPosition = Vector3.left * interval * (selectimg + 1);
        }

        scrollBase.DOLocalMoveX(scrollBase.localPosition.x + interval, 0.5f).SetEase(Ease.InOutSine).SetDelay(0).OnComplete(() =>
        {
            dontTouch = false;
        });
    }

    public virtual void SetSelectimg(int _selectimg)
    {
        // Jumps are ignored while a tween is running.
        if (dontTouch)
            return;

        selectimg = _selectimg;

        // Without looping, an index outside 0..Max-1 is stored but the strip is not moved.
        // SetSelectimgNoCheck skips this check.
        if (!isLoop)
        {
            if (selectimg > Max - 1)
                return;

            if (selectimg < 0)
                return;
        }

        // Moves instantly, with no tween. For example, index 2 with interval 600 puts the strip at
        // x -1200.
        scrollBase.localPosition = Vector3.left * interval * selectimg;
    }

    /// <summary>
    /// Same as SetSelectimg but with no range check, even when looping is off.
    /// </summary>
    public virtual void SetSelectimgNoCheck(int _selectimg)
    {
        if (dontTouch)
            return;

        selectimg = _selectimg;

        scrollBase.localPosition = Vector3.left * interval * selectimg;
    }

    public void OnDown()
    {
        startPos = Input.mousePosition;
    }

    public virtual void onUp()
    {
        endPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        // This is the absolute horizontal distance; vertical movement is ignored.
        swipeDistX = (new Vector3(endPos.x, 0, 0) - new Vector3(startPos.x, 0, 0)).magnitude;
        if (swipeDistX > minSwipeDistX)
        {
            SignValueX = Mathf.Sign(endPos.x - startPos.x);

            // Dragging to the right shows the previous image, and dragging to the left shows the
            // next.
            if (SignValueX > 0)
            {
                LeftArrowButton();
            }
            else if (SignValueX < 0)
            {
                RightArrowButton();
            }
        }
    }
}
