/*
 * Shows a chapter title overlay and fades a black panel over it. Activity fills the texts and
 * fades the panel from black to clear. InActive fades it back to black and then hides the title.
 * Both fades set IsTitleFade in the engine config while they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Playables;
using Utage;
using UnityEngine;
using UnityEngine.UI;

public class TitleGraphic : MonoBehaviour
{
    [SerializeField]
    GameObject title;


    //章題
    [SerializeField]
    Image titleimage;

    //章題とサブタイトル
    [SerializeField]
    Text mTitleText;
    [SerializeField]
    Text mChapterStory;

    [SerializeField] 
    private Image _fadePabel;

    [SerializeField]
    AdvEngine engine;

    public void Activity(string _titleName, string _chapter, string _story)
    {

        title.SetActive(true);
        _fadePabel.enabled = true;
        _fadePabel.color = Color.black;


        mTitleText.text = _titleName;

        // Wraps chapter and story in full-width dashes with nothing between them; chapter "1" and
        // story "A" give "－1A－".
        mChapterStory.text =string.Format("－{0}{1}－", _chapter, _story);

        StartCoroutine(TitleFadeIn());
    }

    IEnumerator TitleFadeIn()
    {
        engine.Config.IsTitleFade = true;
        _fadePabel.enabled = true;
        float alpha = 1f;
        // Alpha drops by 0.05 every 0.05 seconds, so the fade takes about 20 steps, roughly one
        // second.
        while (alpha >= 0f)
        {
            _fadePabel.color = new Color(0f, 0f, 0f, alpha);
            yield return new WaitForSeconds(0.05f);
            alpha -= 0.05f;
        }

        engine.Config.IsTitleFade = false;
        _fadePabel.enabled = false;
        yield return null;
    }

    IEnumerator TitleFadeOut()
    {
        engine.Config.IsTitleFade = true;

        float alpha = 0f;
        _fadePabel.enabled = true;
        while (alpha <= 1f)
        {
            _fadePabel.color = new Color(0f, 0f, 0f, alpha);
            yield return new WaitForSeconds(0.05f);
            alpha += 0.05f;
        }
        engine.Config.IsTitlePop = false;
        engine.Config.IsTitleFade = false;
        title.SetActive(false);
        yield return null;
    }

    public void InActive()
    {
        // IsTitlePop is raised before the fade-out starts and is cleared only at its end, so it
        // covers the whole fade-out.
        engine.Config.IsTitlePop = true;
        StartCoroutine(TitleFadeOut());
    }

    public void FadeEnable()
    {

        // While skipping, the panel is left as it is; otherwise it is made clear and disabled at
        // once.
        if (!engine.Config.IsSkip)
        {
            _fadePabel.color = new Color(0f, 0f, 0f, 0f);
            _fadePabel.enabled = false;
        }
    }
}
